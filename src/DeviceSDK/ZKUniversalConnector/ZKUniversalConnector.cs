/*
 * Connects one networked attendance and access terminal, driven through the zkemkeeper CZKEM
 * object in _zk, to the DeviceConnection contract the rest of the program uses. The constructor
 * attaches handlers to the SDK's pushed events; those handlers log the events and re-raise
 * verifications, card reads and finger scores as DeviceConnection events. ConnectEthernet opens
 * the link, registers for those events and caches the terminal's biometric capability string, and
 * the other device calls need that open link. Most device operations disable the terminal, call
 * the SDK, refresh on success and re-enable it, and on an exception they record _lastError and
 * raise ErrorConnectingDevice. Bulk reads of users and attendance logs get one retry after a
 * disconnect, a two-second pause and a reconnect. Many overrides throw straight into their own
 * catch, so they only record an error code, raise the error event and return a fixed value.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;

using System.Windows.Forms;
using System.Data;
using AccessUtils;
using DeviceConnections;
using System.Threading;

namespace ZKUniversalConnector
{
    public class ZKUniversalConnector : DeviceConnection
    {
        #region Local Vars
        /// <summary>
        /// Scratch slot that _zk.GetLastError fills after a failed SDK call. The methods that log
        /// SDK failures share it, so its value is only meaningful right after the call that set it.
        /// </summary>
        int _errorCode;
        /// <summary>
        /// The one SDK object that device calls go through. It also holds staged values such as the
        /// card number used by SetStrCardNumber and GetStrCardNumber, so interleaved calls on one
        /// instance would share that staged state.
        /// </summary>
        public zkemkeeper.CZKEM _zk = new zkemkeeper.CZKEM();
        #endregion

        /// <summary>
        /// Last capability string read by GetBiometricType. It stays empty until that method runs,
        /// which ConnectEthernet does after a successful connect.
        /// </summary>
        string _biometricType = string.Empty;
        string _biometricVersion = string.Empty;
        /// <summary>
        /// Capability flags for fingerprint, face, finger vein and palm, set from single characters
        /// of the BiometricType option.
        /// </summary>
        SupportBiometricType _supportBiometricType = new SupportBiometricType();


        #region Constructor 
        /// <summary>
        /// Passes every setting to DeviceConnection unchanged, then fixes this connector's type
        /// fields and attaches the SDK event handlers. The handlers are attached here, but the
        /// terminal only pushes events after ConnectEthernet calls RegEvent.
        /// </summary>
        public ZKUniversalConnector(
            string idDevice,
            string name,
            string location,
            int password,
            string ip,
            int port,
            bool enable,
            int machineNumber,
            bool timeDevice,
            bool accessDevice,
            bool isAdms,
            string serialNumber,
            bool deleteMovimentsAfterImport,
            bool isIntegrated,
            bool needCardConversion,
            bool needSentTwoCards,
            int numberToAddTwoCards)
            : base(
                idDevice,
                name,
                location,
                password,
                ip,
                port,
                enable,
                machineNumber,
                timeDevice,
                accessDevice,
                isAdms,
                serialNumber,
                deleteMovimentsAfterImport,
                isIntegrated,
                needCardConversion,
                needSentTwoCards,
                numberToAddTwoCards)
        {
            // The type fields are set here rather than taken from the arguments, so every instance
            // reports itself as the ZK kind.
            _deviceType = DevicesType.ZK;
            _timeTrackDeviceType = TimeTrackDevicesType.ZK;
            _timerBufferInterval = 30000;

            // A fresh table for each instance, so relations are not shared between connectors.
            _kspIdDevRelations = new Hashtable();

            // The handlers are attached once and never detached in this class, so they stay bound
            // to this SDK object for the lifetime of the connector.
            _zk.OnFinger += axCZKEM1_OnFinger;
            _zk.OnVerify += axCZKEM1_OnVerify;
            _zk.OnAttTransactionEx += axCZKEM1_OnAttTransactionEx;
            _zk.OnAttTransaction += axCZKEM1_OnAttTransaction;
            _zk.OnFingerFeature += axCZKEM1_OnFingerFeature;
            _zk.OnEnrollFingerEx += axCZKEM1_OnEnrollFingerEx;
            _zk.OnDeleteTemplate += axCZKEM1_OnDeleteTemplate;
            _zk.OnNewUser += axCZKEM1_OnNewUser;
            _zk.OnHIDNum += axCZKEM1_OnHIDNum;
            _zk.OnAlarm += axCZKEM1_OnAlarm;
            _zk.OnDoor += axCZKEM1_OnDoor;
            _zk.OnEmptyCard += axCZKEM1_OnEmptyCard;
            _zk.OnWriteCard += axCZKEM1_OnWriteCard;
            _zk.OnKeyPress += axCZKEM1_OnKeyPress;
            _zk.OnEnrollFinger += axCZKEM1_OnEnrollFinger;
        }
        #endregion

        #region Events
        /// <summary>
        /// Only logged; nothing is raised to listeners.
        /// </summary>
        void axCZKEM1_OnFinger()
        {
            LogMessage("axCZKEM1_OnFinger");
        }

        /// <summary>
        /// Only an ID of -1 raises UserNotVerify. The event carries no time from the SDK, so it is
        /// stamped with the PC clock. Other IDs are only logged, and UserVerify comes from the
        /// attendance transaction handlers below.
        /// </summary>
        void axCZKEM1_OnVerify(int iUserID)
        {
            LogMessage("axCZKEM1_OnVerify, iUserID: " + iUserID);
            if (iUserID == -1)
            {
                DateTime timeOccurred = DateTime.Now;
                UserNotVerify(this, new DeviceConnNotVerifyEventArgs(_idDevice, _name, _ip, timeOccurred));
            }
        }

        /// <summary>
        /// Turns a pushed attendance record into a UserVerify event. The enroll number arrives as a
        /// string. A value that Convert.ToInt32 rejects, such as one with letters or one beyond the
        /// int range, is reported as -1 rather than dropping the record. The time is built from the
        /// terminal's own clock fields, and the work code is passed on as text.
        /// </summary>
        void axCZKEM1_OnAttTransactionEx(string sEnrollNumber
            , int iIsInValid
            , int iAttState
            , int iVerifyMethod
            , int iYear
            , int iMonth
            , int iDay
            , int iHour
            , int iMinute
            , int iSecond
            , int iWorkCode)
        {
            LogMessage("axCZKEM1_OnAttTransactionEx, sEnrollNumber: " + sEnrollNumber);
            int enrollNumber = -1;
            try
            {
                enrollNumber = Convert.ToInt32(sEnrollNumber);
            }
            catch { }
            DateTime timeOccurred = new DateTime(iYear, iMonth, iDay, iHour, iMinute, iSecond);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, enrollNumber, iVerifyMethod, timeOccurred, iAttState, iWorkCode.ToString(), "-1", -1, -1));
        }

        /// <summary>
        /// Integer-ID form of the same record. It has no work code argument, so "0" is sent in that
        /// place, together with the same trailing "-1", -1, -1 as the string form.
        /// </summary>
        void axCZKEM1_OnAttTransaction(int EnrollNumber
            , int IsInValid
            , int AttState
            , int VerifyMethod
            , int Year
            , int Month
            , int Day
            , int Hour
            , int Minute
            , int Second)
        {
            LogMessage("axCZKEM1_OnAttTransaction, sEnrollNumber: " + EnrollNumber);
            DateTime timeOccurred = new DateTime(Year, Month, Day, Hour, Minute, Second);
            UserVerify(this, new DeviceConnVerifyEventArgs(_idDevice, _name, _ip, EnrollNumber, VerifyMethod, timeOccurred, AttState, "0", "-1", -1, -1));
        }

        /// <summary>
        /// Passes the iScore value the SDK reports for a scanned finger on as a FingerOnDevice
        /// event.
        /// </summary>
        void axCZKEM1_OnFingerFeature(int iScore)
        {
            LogMessage("axCZKEM1_OnFingerFeature, iScore: " + iScore);
            FingerOnDevice(this, new FingerEventArgs(_idDevice, _name, _ip, iScore));
        }

        /// <summary>
        /// Enrollment progress is only logged here, so callers of StartEnroll get no event from
        /// this handler.
        /// </summary>
        void axCZKEM1_OnEnrollFingerEx(string sEnrollNumber, int iFingerIndex, int iActionResult, int iTemplateLength)
        {
            LogMessage("axCZKEM1_OnEnrollFingerEx, sEnrollNumber: " + sEnrollNumber);
        }

        void axCZKEM1_OnDeleteTemplate(int iEnrollNumber, int iFingerIndex)
        {
            LogMessage("axCZKEM1_OnDeleteTemplate, iEnrollNumber: " + iEnrollNumber);
        }

        void axCZKEM1_OnNewUser(int iEnrollNumber)
        {
            LogMessage("axCZKEM1_OnNewUser, iEnrollNumber: " + iEnrollNumber);
        }

        /// <summary>
        /// The SDK hands over the card number as a signed int. The unchecked cast reinterprets the
        /// bits, so -1 is reported as 4294967295 and card numbers above int.MaxValue keep their
        /// unsigned value instead of going negative.
        /// </summary>
        void axCZKEM1_OnHIDNum(int iCardNumber)
        {
            LogMessage("axCZKEM1_OnHIDNum, iCardNumber: " + iCardNumber);
            RFIDCardVerify(this, new RFIDCardVerifyEventArgs(_idDevice, _name, _ip, unchecked((uint)iCardNumber)));
        }

        /// <summary>
        /// From here to the end of the region the alarm, door, empty-card, write-card, key-press
        /// and enroll handlers only write to the log.
        /// </summary>
        void axCZKEM1_OnAlarm(int iAlarmType, int iEnrollNumber, int iVerified)
        {
            LogMessage("axCZKEM1_OnAlarm, iEnrollNumber: " + iEnrollNumber);
        }

        void axCZKEM1_OnDoor(int iEventType)
        {
            LogMessage("axCZKEM1_OnDoor, iEventType: " + iEventType);
        }

        void axCZKEM1_OnEmptyCard(int iActionResult)
        {
            LogMessage("axCZKEM1_OnEmptyCard, iActionResult: " + iActionResult);
        }

        void axCZKEM1_OnWriteCard(int iEnrollNumber, int iActionResult, int iLength)
        {
            LogMessage("axCZKEM1_OnWriteCard, iEnrollNumber: " + iEnrollNumber);
        }

        void axCZKEM1_OnKeyPress(int iKey)
        {
            LogMessage("axCZKEM1_OnKeyPress, iKey: " + iKey);
        }

        void axCZKEM1_OnEnrollFinger(int EnrollNumber, int FingerIndex, int ActionResult, int TemplateLength)
        {
            LogMessage(string.Format("axCZKEM1_OnEnrollFinger, EnrollNumber: {0}; FingerIndex: {1}, ActionResult: {2}, TemplateLength: {3} ", EnrollNumber, FingerIndex, ActionResult, TemplateLength));
        }

        #endregion

        #region Functions
        #endregion

        #region Functions Implementation
        /// <summary>
        /// Probes the link by asking for the firmware version. The SDK's success flag is the answer
        /// and the version text is discarded. Unlike CheckConnect, this goes to the device instead
        /// of reading a cached flag.
        /// </summary>
        public override bool CheckConnection()
        {
            bool retVal;
            string str = string.Empty;

            retVal = _zk.GetFirmwareVersion(MachineNumber, ref str);

            return retVal;
        }

        /// <summary>
        /// Reads the Connected property that ConnectEthernet sets, with no device traffic.
        /// </summary>
        public bool CheckConnect()
        {
            return Connected;
        }

        /// <summary>
        /// Opens the network link. On success it marks the connection, registers for pushed events
        /// and caches the biometric capability string. A refused connection only logs the SDK error
        /// code and returns false; only an exception from the SDK raises ErrorConnectingDevice,
        /// with the connectingSdkDll code.
        /// </summary>
        public override bool ConnectEthernet()
        {
            bool result = false;
            try
            {
                // A password of 0 means none is configured, so SetCommPassword is skipped. The
                // password is set before Connect_Net so the connection attempt uses it.
                if (_password != 0)
                {
                    _zk.SetCommPassword(_password);
                }
                if (_zk.Connect_Net(_ip, _port))
                {
                    // Sets both _connected and the Connected property; Disconnect later clears
                    // only _connected.
                    result = true;
                    _connected = true;
                    Connected = true;
                    // Registers for pushed events with the value 65535. Without this call the
                    // handlers attached in the constructor receive nothing.
                    _zk.RegEvent(MachineNumber, 65535);
                    // Needs the open link, which is why it runs only after Connect_Net has
                    // succeeded.
                    GetBiometricType();
                    return result;
                }
                else
                {
                    result = false;
                    _connected = false;
                    Connected = false;
                    // Fetches the SDK's reason for the refused connection into the shared
                    // _errorCode for the log line.
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error ConnectEthernet: " + _errorCode);
                    return result;
                }
            }
            catch (Exception)
            {
                _lastError = LastError.connectingSdkDll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Reads the BiometricType option and checks fixed character positions: index 1 for
        /// fingerprint, 2 for face, 7 for finger vein and 8 for palm, each flag set when its
        /// character is '1'. Vein and palm are only updated when the string has at least nine
        /// characters, so a shorter string leaves them at their previous values. An empty answer
        /// leaves every flag as it was but still overwrites _biometricType.
        /// </summary>
        public string GetBiometricType()
        {
            string option = string.Empty;
            option = GetSysOptions("BiometricType");
            if (string.IsNullOrEmpty(option) == false)
            {
                _supportBiometricType.fp_available = option[1] == '1';
                _supportBiometricType.face_available = option[2] == '1';
                if (option.Length >= 9)
                {
                    _supportBiometricType.fingerVein_available = option[7] == '1';
                    _supportBiometricType.palm_available = option[8] == '1';
                }
            }
            _biometricType = option;
            return option;
        }

        /// <summary>
        /// Thin wrapper over GetSysOption for this terminal's machine number. The SDK's success
        /// flag is dropped, so a failed read cannot be told apart from an option whose value is
        /// empty.
        /// </summary>
        public string GetSysOptions(string option)
        {
            string result = string.Empty;
            _zk.GetSysOption(MachineNumber, option, out result);
            return result;
        }

        /// <summary>
        /// Serial connections are not offered by this connector. The throw only routes into the
        /// catch, which records notSupported, raises ErrorConnectingDevice and returns false.
        /// </summary>
        public override bool ConnectCOM()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Closes the SDK link and clears _connected. It leaves the Connected property that
        /// ConnectEthernet set unchanged. Restart and the retry paths in the bulk reads call it as
        /// well.
        /// </summary>
        public override bool Disconnect()
        {
            try
            {
                _zk.Disconnect();
                _connected = false;
                return true;
            }
            catch (Exception)
            {
                _lastError = LastError.connectedDevice;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to Enable or Disable the device.
        /// </summary>
        /// <param name="enable">Enable or Disable the device.</param>
        /// <returns>True - Device enable/disable with success.</returns>
        ///          False - Not possible change the device state.
        public override bool EnableDevice(bool enable)
        {
            try
            {
                // The same SDK call brackets the bulk operations below. A false result from the
                // SDK is returned as it is, while an exception raises ErrorConnectingDevice with
                // changeDeviceState.
                return _zk.EnableDevice(MachineNumber, enable);
            }
            catch
            {
                _lastError = LastError.changeDeviceState;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// When the restart command succeeds, the link is closed with Disconnect because the
        /// terminal is rebooting. A caller must run ConnectEthernet again before any further device
        /// calls. A refused command only logs the SDK error code.
        /// </summary>
        public override bool Restart()
        {
            try
            {
                if (_zk.RestartDevice(MachineNumber))
                {
                    this.Disconnect();
                    return true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error Restart:" + _errorCode);
                    return false;
                }
            }
            catch
            {
                _lastError = LastError.restartException;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Clear Admins from device.
        /// </summary>
        /// <returns>
        /// True - Clear with success.
        /// False - Not possible delete Admins.
        /// </returns>
        public override bool ClearAdministrators()
        {
            try
            {
                bool result = false;
                _zk.EnableDevice(MachineNumber, false);
                // RefreshData runs only after a successful clear, and the re-enable below runs
                // whether the clear succeeded or not.
                if (_zk.ClearAdministrators(MachineNumber))
                {
                    _zk.RefreshData(MachineNumber);
                    result = true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error ClearAdministrators: " + _errorCode);
                    result = false;
                }
                _zk.EnableDevice(MachineNumber, true);
                return result;
            }
            catch
            {
                _lastError = LastError.clearAdmins;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to clear the log. It's not safe to call this method to delete a specific interval of dates. You should always
        /// delete everything.
        /// </summary>
        /// <param name="byPeriod">Define if the delete of logs will be by the interval or not.</param>
        /// <param name="startDate">Staring date.</param>
        /// <param name="endDate">Ending date.</param>
        /// <returns>
        /// True - Sucess in the clear.
        /// False - Not possible delete logs.
        /// </returns>
        public override bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                bool result = false;
                _zk.EnableDevice(MachineNumber, false);
                if (byPeriod)
                {
                    // Both bounds go to the SDK as text in the yyyy-MM-dd HH:mm:ss pattern, the
                    // same pattern GetGeneralLogData passes to ReadTimeGLogData.
                    result = _zk.DeleteAttlogBetweenTheDate(MachineNumber, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    result = _zk.ClearGLog(MachineNumber);
                }
                if (result)
                {
                    _zk.RefreshData(MachineNumber);
                    result = true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error ClearLog: " + _errorCode);
                    result = false;
                }
                _zk.EnableDevice(MachineNumber, true);
                return result;
            }
            catch
            {
                _lastError = LastError.clearLog;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to Clear the device.
        /// </summary>
        /// <returns>True - Cleared with success.
        ///         False - Not possible clear the device.</returns>
        public override bool ClearAllData()
        {
            try
            {
                bool result = false;
                _zk.EnableDevice(MachineNumber, false);
                // Same sequence as ClearAdministrators, using ClearKeeperData: disable, clear,
                // refresh on success, log the SDK error code on failure, then re-enable.
                if (_zk.ClearKeeperData(MachineNumber))
                {
                    _zk.RefreshData(MachineNumber);
                    result = true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error ClearAllData: " + _errorCode);
                    result = false;
                }
                _zk.EnableDevice(MachineNumber, true);
                return result;
            }
            catch
            {
                _lastError = LastError.clearAllData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to set the time of the device.
        /// </summary>
        /// <param name="timeZoneGMT">Time zone in GMT.</param>
        /// <returns>True - Set of time with success.
        ///          False - Not possible change the time of the device.</returns>
        public override bool SetDeviceTime(int timeZoneGMT)
        {
            try
            {
                // Starts from the PC's local time. If timeZoneGMT is outside -12..12, this value
                // is sent unchanged.
                DateTime dtLocalDtt = DateTime.Now;

                // Shifts local time to the requested zone by the difference between it and the
                // PC's standard offset, in whole hours. A PC at UTC+1 with timeZoneGMT 3 sends
                // local time plus 2 hours, and a PC at UTC-3 with timeZoneGMT -3 sends local time
                // unchanged. BaseUtcOffset is the offset without daylight saving, and offset.Hours
                // keeps only the hour part, so an offset of +05:30 counts as 5.
                if (timeZoneGMT <= 12 && timeZoneGMT >= -12)//Validar se esta dentro do range correcto 
                {
                    TimeZoneInfo Zone = TimeZoneInfo.Local;
                    TimeSpan offset = Zone.BaseUtcOffset;

                    // Rebuilt from its parts, which drops the sub-second part the device fields
                    // cannot hold.
                    dtLocalDtt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second);
                    dtLocalDtt = dtLocalDtt.AddHours(timeZoneGMT - offset.Hours);
                }


                bool result = false;
                // SetDeviceTime2 takes the fields one by one, so the DateTime's Kind plays no
                // part. RefreshData follows only on success.
                if (_zk.SetDeviceTime2(MachineNumber, dtLocalDtt.Year, dtLocalDtt.Month, dtLocalDtt.Day,
                    dtLocalDtt.Hour, dtLocalDtt.Minute, dtLocalDtt.Second))
                {
                    _zk.RefreshData(MachineNumber);
                    result = true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error SetDeviceTime: " + _errorCode);
                    result = false;
                }
                return result;
            }
            catch
            {
                _lastError = LastError.setDeviceTime;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to cancel any opertion that is being executed, usually used to cancel new entries !!! 
        /// </summary>
        /// <returns>True - Operation canceled.
        ///         False - Not possible to cancel.</returns>
        public override bool CancelOperation()
        {
            try
            {
                return _zk.CancelOperation();
            }
            catch
            {
                _lastError = LastError.cancelOperation;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool StartIdentifyMode()
        {
            try
            {
                // Asks the terminal to return to identification mode. The SDK's flag is returned
                // unchanged.
                return _zk.StartIdentify();
            }
            catch
            {
                _lastError = LastError.identify;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to put the device in mode to fingerprint enroll.
        /// </summary>
        /// <param name="userId">User Id</param>
        /// <param name="fingerID">Finger Id</param>
        /// <returns>True - Process was put in acquire mode.
        ///         False - Not possible put in acquire mode.</returns>
        public override bool StartEnroll(int userId, int fingerID)
        {
            try
            {
                // Progress from the terminal arrives through the enroll event handlers above,
                // which only log it. This return value only says whether the SDK accepted the
                // request.
                return _zk.StartEnroll(userId, fingerID);
            }
            catch
            {
                _lastError = LastError.cannotPutAcquireMode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to set the Enroll Data.
        /// </summary>
        /// <param name="dwEnrollNumber">User id.</param>
        /// <param name="dwBackupNumber">Finger Id.</param>
        /// <param name="dwMachinePrivilege">Privilege that will be setted.</param>
        /// <param name="dwEnrollData">Fingerprint in ZK format.</param>
        /// <param name="dwPassword">Password for the user</param>
        /// <returns>True - Enroll data with success.
        ///         False - Not possible enroll.</returns>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword)
        {
            // Delegates with an empty template byte array; the string template is what
            // PerformSetEnrollData writes.
            return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, new byte[0]);
        }

        /// <summary>
        /// Method used to set the Enroll Data.
        /// </summary>
        /// <param name="dwEnrollNumber">User id.</param>
        /// <param name="dwBackupNumber">Finger Id.</param>
        /// <param name="dwMachinePrivilege">Privilege that will be setted.</param>
        /// <param name="dwEnrollData">Fingerprint in ZK format.</param>
        /// <param name="dwPassword">Password for the user</param>
        /// <param name="templateBytes">Byte array that contains the template</param>
        /// <returns>True - Enroll data with success.
        ///         False - Not possible enroll.</returns>
        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {
            return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, templateBytes);
        }

        /// <summary>
        /// The caller's faceIndex is overwritten with 50, the same index GetUserInfo and
        /// BuildAllUserInfoTable read faces from, so a face written here is the one they read back.
        /// The machineNumber argument goes to the SDK instead of MachineNumber. There is no
        /// try/catch, so an SDK exception reaches the caller.
        /// </summary>
        public override bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length)
        {
            faceIndex = 50;

            return _zk.SetUserFaceStr(
                machineNumber, 
                dwEnrollNumber.ToString(), 
                faceIndex,                
                strFaceData,                 
                length);
        }

        /// <summary>
        /// Method used to set the info of the user.
        /// </summary>
        /// <param name="dwEnrollNumber">User Id.</param>
        /// <param name="name">Name of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <param name="privilege">Privilege to be set for the user.</param>
        /// <param name="enabled">Enable the user.</param>
        /// <param name="RFIDCardnumber">RFID Number od the user.</param>
        /// <returns>True - User set successfully.
        ///         False - Device can't register the user.</returns>
        public override bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime)
        {
            // Delegates with hasAccess fixed to true.
            return PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, true);
        }

        override public bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime)
        {
            return PerformSetUserInfo(dwEnrollNumber, name, password, privilege, enabled, RFIDCardnumber, hasAccess);
        }

        /// <summary>
        /// Builds a user table with one row for the given ID: name, password, privilege, enabled
        /// flag, card, fingerprint templates for fingers 0 to 9 and the face at index 50. If the
        /// terminal does not know the ID, the table is returned empty rather than null. The ID
        /// length is checked against the terminal's ~PIN2Width option before the device is
        /// disabled, so that early null return leaves the terminal enabled. An option value that
        /// Convert.ToInt32 cannot parse throws into the catch, which returns null.
        /// </summary>
        public override DataTable GetUserInfo(int dwEnrollNumber)
        {
            try
            {
                int iPIN2 = 0;
                string svalue = "";
                this._zk.GetSysOption(this.MachineNumber, "~PIN2Width", out svalue);
                iPIN2 = Convert.ToInt32(svalue);
                // With a width of 9, the ID 123456789 passes and the ten-digit 1234567890 returns
                // null.
                if (dwEnrollNumber.ToString().Length > iPIN2)
                {
                    LogMessage("*User ID error! The max length is " + iPIN2);
                    return null;
                }
                DataTable table = AccessUtils.AccessUtils.GenerateUserInformationTable();
                string sName = string.Empty;
                string sPassword = string.Empty;
                int iPrivilege = -1;
                Boolean enabled = false;
                string sCardNumber = string.Empty;
                _zk.EnableDevice(MachineNumber, false);
                if (_zk.SSR_GetUserInfo(MachineNumber, dwEnrollNumber.ToString(), out sName, out sPassword, out iPrivilege, out enabled))
                {
                    DataTable fingersTable = AccessUtils.AccessUtils.GenerateFingerTable();
                    string tmpData = string.Empty;
                    int tmpLength = -1;
                    int iFlag = 0;
                    //Get fingerprints
                    for (int i = 0; i < 10; i++)
                    {
                        // A finger with no template makes GetUserTmpExStr return false, and no row
                        // is added for it.
                        if (this._zk.GetUserTmpExStr(MachineNumber, dwEnrollNumber.ToString(), i, out iFlag, out tmpData, out tmpLength))
                        {
                            fingersTable.Rows.Add(i, tmpData, tmpLength);
                        }
                    }
                    //Get card
                    _zk.GetStrCardNumber(out sCardNumber);
                    // GetStrCardNumber just above reads the card staged by the preceding
                    // SSR_GetUserInfo for this user. The SDK reports no card as "0", which is
                    // stored as an empty string.
                    if (sCardNumber.Equals("0"))
                    {
                        sCardNumber = "";
                    }
                    //Get face                
                    DataTable facesTable = AccessUtils.AccessUtils.GenerateFacesTable();
                    string faceTemplate = string.Empty;
                    int faceLenght = -1;
                    int faceIndex = 50;
                    // Only face index 50 is read, matching SetFace; a user with no face gets an
                    // empty faces table.
                    if (_zk.GetUserFaceStr(MachineNumber, dwEnrollNumber.ToString(), faceIndex, ref faceTemplate, ref faceLenght))
                    {                        
                        facesTable.Rows.Add(faceIndex, faceTemplate, faceLenght, new byte[0]);
                    }

                    // Values are positional, so their order must follow the columns
                    // GenerateUserInformationTable creates. The palm slot gets an empty table
                    // here, unlike in BuildAllUserInfoTable.
                    table.Rows.Add(dwEnrollNumber.ToString(), sName, sPassword, iPrivilege, enabled, sCardNumber, fingersTable, true, 0, facesTable, new DataTable());
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error GetUserInfo, error code: " + _errorCode);
                }
                // Re-enabled on both the found and the not-found paths before returning.
                _zk.EnableDevice(MachineNumber, true);
                return table;
            }
            catch
            {
                _lastError = LastError.getUserInfo;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        /// <summary>
        /// Reads everything: fingerprints, faces and palm templates.
        /// </summary>
        public override DataTable GetAllUserInfo()
        {
            return BuildAllUserInfoTable(true, true, true);
        }
        public override DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm)
        {
            return BuildAllUserInfoTable(getFingerPrints, getFaces, getPalm);
        }

        public override int GetDeviceInfo(int dwInfo)
        {
            try
            {
                // -1 is the starting value and is what comes back when the SDK call throws; dwInfo
                // selects which value the SDK returns.
                int retVal = -1;
                _zk.GetDeviceInfo(MachineNumber, dwInfo, ref retVal);
                return retVal;
            }
            catch
            {
                _lastError = LastError.deviceInfo;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return -1;
            }
        }

        /// <summary>
        /// Method used to get device's firmware version.
        /// </summary>
        /// <returns></returns>
        public override string FirmwareVersion()
        {
            try
            {
                string retVal = string.Empty;
                _zk.GetFirmwareVersion(MachineNumber, ref retVal);
                return retVal;
            }
            catch
            {
                _lastError = LastError.firmwareVersion;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        /// <summary>
        /// Method used get the product code of the device.
        /// </summary>
        /// <returns></returns>
        public override string ProductCode()
        {
            try
            {
                string retVal = string.Empty;
                _zk.GetProductCode(MachineNumber, out retVal);
                return retVal;
            }
            catch
            {
                _lastError = LastError.productCode;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }
        }

        public override bool Beep(int delayMS)
        {
            try
            {
                return _zk.Beep(delayMS);
            }
            catch
            {
                _lastError = LastError.beepError;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool PlaySound(int index)
        {
            try
            {
                return _zk.PlayVoiceByIndex(index);
            }
            catch
            {
                _lastError = LastError.playSound;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool ClearLCD()
        {
            try
            {
                return _zk.ClearLCD();
            }
            catch
            {
                _lastError = LastError.clearLcd;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override bool WriteToLCD(int row, int col, string text)
        {
            try
            {
                return _zk.WriteLCD(row, col, text);
            }
            catch
            {
                _lastError = LastError.writeToLcd;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override int GetDeviceStatus(int dwInfo)
        {
            // ret starts at -1 and the catch returns it, so -1 marks an exception; what dwInfo
            // selects is up to the SDK.
            int ret = -1;
            try
            {
                _zk.GetDeviceStatus(MachineNumber, dwInfo, ref ret);
                return ret;
            }
            catch
            {
                _lastError = LastError.getDeviceStatus;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return ret;
            }
        }

        /// <summary>
        /// Reads attendance records into a general-log table, either all records or only those
        /// between the two dates. The terminal is disabled while reading. If the first read fails,
        /// the link is dropped and reopened with two-second pauses, and the read is tried once
        /// more. Each record becomes a row of enroll number, verify mode, in/out mode, work code
        /// and time, with "-1" and -1 in the last two columns.
        /// </summary>
        public override DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate)
        {
            try
            {
                DataTable result = AccessUtils.AccessUtils.GenerateGeneralLogTable();
                _zk.EnableDevice(MachineNumber, false);
                bool ret = false;

                if (byPeriod)
                {
                    ret = _zk.ReadTimeGLogData(MachineNumber, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"));                    
                }
                else
                {
                    ret = _zk.ReadGeneralLogData(MachineNumber);                    
                }

                if(ret == false){
                    // The terminal is re-enabled before Disconnect, so it is not left disabled
                    // when the reconnect fails and the method returns early.
                    _zk.EnableDevice(MachineNumber, true);
                    Disconnect();
                    Thread.Sleep(2000);//aguarda 2 segundo antes de tentar conectar de novo
                    if (ConnectEthernet())
                    {
                        Thread.Sleep(2000);
                        _zk.EnableDevice(MachineNumber, false);
                        if (byPeriod)
                        {
                            ret = _zk.ReadTimeGLogData(MachineNumber, startDate.ToString("yyyy-MM-dd HH:mm:ss"), endDate.ToString("yyyy-MM-dd HH:mm:ss"));
                        }
                        else
                        {
                            ret = _zk.ReadGeneralLogData(MachineNumber);
                        }
                    }
                    else
                    {
                        this.LogMessage("Error connect to device");
                        // The empty table comes back here, the same shape that a terminal with no
                        // records produces.
                        return result;
                    }
                }

                if (ret)
                {
                    this.LogMessage("GetGeneralLogData iFace: ReadGeneralLogData success ");
                    string dwEnrollNumber = "";
                    int dwVerifyMode = -1;
                    int dwInOutMode = -1;
                    int dwYear = -1;
                    int dwMonth = -1;
                    int dwDay = -1;
                    int dwHour = -1;
                    int dwMinute = -1;
                    int dwSecond = -1;
                    int dwWorkCode = -1;

                    //fill the table with data from machine
                    while (_zk.SSR_GetGeneralLogData(MachineNumber, out dwEnrollNumber, out dwVerifyMode, out dwInOutMode, out dwYear,
                                out dwMonth, out dwDay, out dwHour, out dwMinute, out dwSecond, ref dwWorkCode))
                    {
                        DateTime time = DateTime.MinValue;
                        try
                        {
                            // A record whose fields do not form a valid date, for example month
                            // 13, keeps DateTime.MinValue instead of aborting the whole read.
                            time = new DateTime(dwYear, dwMonth, dwDay, dwHour, dwMinute, dwSecond);
                        }
                        catch (Exception) { }

                        // The enroll number stays a string here, unlike the int used by the
                        // real-time handlers.
                        result.Rows.Add(dwEnrollNumber, dwVerifyMode, dwInOutMode, dwWorkCode, time, "-1", -1);                        
                    }

                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    // An error code of 0 after a failed read is treated as an empty log rather
                    // than a failure.
                    if (_errorCode != 0)
                    {
                        this.LogMessage("Reading data from terminal failed,ErrorCode: " + _errorCode);
                    }
                    else
                    {
                        this.LogMessage("No data from terminal returns!");
                    }
                }
                _zk.EnableDevice(MachineNumber, true);
                // In this class StartRealTimeReads returns true without any device call.
                StartRealTimeReads();

                return result;
            }
            catch (Exception exc)
            {
                _zk.EnableDevice(_machineNumber, true);
                this.LogMessage("BuildAllUserInfoTable iFace: exception: " + exc.Message, exc);
                _lastError = LastError.getGeneralLogData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber)
        {
            try
            {
                bool result = false;
                // dwBackupNumber selects which of the user's stored items SSR_DeleteEnrollData
                // removes. RefreshData runs only on success.
                if (_zk.SSR_DeleteEnrollData(MachineNumber, dwEnrollnumber.ToString(), dwBackupNumber))
                {
                    _zk.RefreshData(MachineNumber);
                    result = true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error DeleteEnrollData: " + _errorCode);
                }
                return result;
            }
            catch
            {
                _lastError = LastError.deleteEnrollData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber)
        {
            try
            {
                DataTable table = AccessUtils.AccessUtils.GenerateFingerStrTable();
                int iFlag = -1;
                string sTmpData = string.Empty;
                int iTmpLength = -1;
                // The SDK's return flag is not checked. One row of flag, template string and
                // length is added; their starting values are -1, an empty string and -1.
                _zk.GetEnrollDataStr(MachineNumber, dwEnrollNumber, dwEMachineNumber, dwBackupNumber, ref iFlag, ref sTmpData, ref iTmpLength);

                table.Rows.Add(iFlag, sTmpData, iTmpLength);
                return table;
            }
            catch
            {
                _lastError = LastError.getEnrollDataStr;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override void SetCardNumber(int index, uint cardNumber)
        {
            try
            {
                // Writes the card number into the SDK's indexed card slot. Convert.ToInt32 throws
                // for values above int.MaxValue, so a card such as 3000000000 goes to the catch
                // and raises ErrorConnectingDevice instead of being stored.
                _zk[index] = Convert.ToInt32(cardNumber);
            }
            catch
            {
                _lastError = LastError.setCardNumberInDevice;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
            }
        }

        public override bool RefreshData()
        {
            // Any exception is swallowed and reported only as false, and no error event is raised
            // here.
            try
            {
                return _zk.RefreshData(MachineNumber);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only reports the cached Connected flag through CheckConnect; nothing is sent to the
        /// terminal.
        /// </summary>
        public override bool ReleaseMovimentsOnBuffer()
        {
            try
            {
                //Libera comandos que passavam no meio de uma leitura em tempo real e ela era encerrada.
                bool retVal = CheckConnect();
                return retVal;
            }
            catch (Exception)
            {
                _lastError = LastError.releaseMovimentsOnBuffer;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// No device call. Real-time records reach this class through the SDK events registered in
        /// ConnectEthernet, and GetGeneralLogData calls this method after reading.
        /// </summary>
        public override bool StartRealTimeReads()
        {
            return true;
        }

        public override bool StopRealTimeReads()
        {
            return true;
        }

        /// <summary>
        /// Leaves _kspIdDevRelations untouched. The throw goes straight to the catch, which records
        /// notSupported, raises the error event and returns false.
        /// </summary>
        public override bool RemoveIDFromHashTable(string key)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }
        /// <summary>
        /// Method used to open the door from the position of the finger.
        /// </summary>        
        /// <param name="delay">the time that the door will be opened</param>
        /// <param name="doorNumber">Number of the door to open</param>        
        /// <returns>
        /// True - Allow the operation.
        /// False - Nor possible to verify finger.
        /// </returns>
        public override bool UnlockDoor(int delay, int doorNumber)
        {
            try
            {
                // delay goes to ACUnlock as given, with this terminal's machine number.
                return _zk.ACUnlock(MachineNumber, delay);
            }
            catch
            {
                _lastError = LastError.unlockDoor;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to set the timezones of the devices.
        /// </summary>
        /// <param name="enrollNumber">User Id.</param>
        /// <param name="timeZoneIds">timeZoneIds.</param>
        /// <returns>True - Set with success.
        ///          False - Getting an exception.</returns>
        public override bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds)
        {
            ArrayList ids = new ArrayList();

            //recupera os ids
            for (int i = 0; i < timeZoneIds.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ids.Add((Convert.ToInt32(timeZoneIds[i]) * 3) - 2 + j);
                }
            }
            try
            {
                if( _zk.SetUserTZStr(MachineNumber, enrollNumber, GetZKListFormatedString(ids)))
                {
                    _zk.RefreshData(MachineNumber);
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error SetUserTZ: " + _errorCode);
                }
            }
            catch
            {
                _lastError = LastError.setUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
            return true;
        }

        /// <summary>
        /// Method used to Enable or Disable the user.
        /// </summary>
        /// <param name="enrollNumber">UserId</param>
        /// <param name="enable">Enable/Disable the user.</param>
        /// <returns>True - Enable/Disable with a success.
        ///         False - Not possible enable/disable the user.</returns>
        public override bool EnableUser(int enrollNumber, bool enable)
        {
            try
            {
                return _zk.SSR_EnableUser(MachineNumber, enrollNumber.ToString(), enable);
            }
            catch
            {
                _lastError = LastError.setUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to Enable or Disable the user.
        /// </summary>
        /// <param name="enrollNumber">UserId</param>
        /// <param name="idGroup">idGroup</param>
        /// <param name="userGroup">userGroup</param>
        /// <returns>True - Enable/Disable with a success.
        ///         False - Not possible enable/disable the user.</returns>
        public override bool SetUserGroup(int enrollNumber, string idGroup, int userGroup)
        {
            try
            {
                return _zk.SetUserGroup(MachineNumber, enrollNumber, userGroup);
            }
            catch
            {
                _lastError = LastError.setUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to set the timezone of the group.
        /// </summary>
        /// <param name="groupId">Group Id</param>
        /// <param name="timeZoneIds">timeZoneIds.</param>
        /// <returns>True - Set with a success.
        ///         False - Not possible set the timezone to the groups.</returns>
        public override bool SetGroupTZ(int groupId, ArrayList timeZoneIds)
        {
            ArrayList ids = new ArrayList();

            //recupera os ids
            for (int i = 0; i < timeZoneIds.Count; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    ids.Add((Convert.ToInt32(timeZoneIds[i]) * 3) - 2 + j);
                }
            }
            try
            {
                int iValidHoliday = 0;
                int iVerifyStyle = 0;
                int iTimeZone1 = 1;
                int iTimeZone2 = 2;
                int iTimeZone3 = 3;
                StringBuilder sb = new StringBuilder();

                for (int i = 0; i < ids.Count; i++)
                {
                    // Positions past index 2 fall through the switch and change nothing.
                    switch (i)
                    {
                        case 0:
                            iTimeZone1 = Convert.ToInt32(ids[i]);
                            break;
                        case 1:
                            iTimeZone2 = Convert.ToInt32(ids[i]);
                            break;
                        case 2:
                            iTimeZone3 = Convert.ToInt32(ids[i]);
                            break;
                    }
                }

                if (_zk.SSR_SetGroupTZ(_machineNumber, groupId, iTimeZone1, iTimeZone2, iTimeZone3, iValidHoliday, iVerifyStyle))
                {
                    _zk.RefreshData(MachineNumber);
                    return true;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error SetUserTZ: " + _errorCode);
                    return false;
                }
            }
            catch
            {
                _lastError = LastError.setUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Method used to set the timezone to the devices.
        /// </summary>
        /// <param name="timeZoneNumber">Number of the timezone.</param>
        /// <param name="weekTimeZone">Week timezone,</param>
        /// <returns>True - Set with success.
        ///          False - Not possible set the timezone.</returns>
        public override bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone)
        {
            // Time zone 1 maps to slots 1 to 3, 2 to slots 4 to 6 and 3 to slots 7 to 9, the slots
            // SetUserTZ and SetGroupTZ refer to.
            int timeZone = timeZoneNumber * 3 - 2;

            string[] str = new string[3];//three strings for three time zones inside one time zone

            // The strings are built outside the try, so an exception from GetTZStringZK reaches
            // the caller.
            DayScheduleBlock day = new DayScheduleBlock();
            str[0] = day.GetTZStringZK(weekTimeZone, 1);
            str[1] = day.GetTZStringZK(weekTimeZone, 2);
            str[2] = day.GetTZStringZK(weekTimeZone, 3);

            try
            {
                //timezone = number of timezone (the maximum quantity is 50) 
                //integer starting from 1
                //timezone * 3 - 2 = the equation for device to work correctly (docs ZK.pdf)
                for (int i = 0; i < str.Length; i++)
                {
                    if (_zk.SetTZInfo(MachineNumber, timeZone + i, str[i]))
                    {
                        _zk.RefreshData(MachineNumber);
                    }
                    else
                    {
                        _zk.GetLastError(ref _errorCode);
                        this.LogMessage("Error SetUserTZ: " + _errorCode);
                    }
                }
            }
            catch
            {
                _lastError = LastError.setUserTZ;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
            return true;
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Writes the fingerprint template string for one finger of one user through
        /// SetUserTmpExStr with flag 1. A null or empty template skips the write and returns false,
        /// but RefreshData still runs. The SetEnrollData overloads lead here.
        /// </summary>
        private bool PerformSetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes)
        {

            bool result = false;
           
            try
            {                
                if (dwEnrollData != null && dwEnrollData.Length > 0)
                {
                    result = _zk.SetUserTmpExStr(MachineNumber, dwEnrollNumber.ToString(), dwBackupNumber, 1, dwEnrollData);
                }
                _zk.RefreshData(MachineNumber);
                return result;
            }
            catch
            {
                _lastError = LastError.setEnrollData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// SetStrCardNumber stages the card on the SDK object so that the following SSR_SetUserInfo
        /// call saves it with the user, so the order of the two calls matters. The terminal is
        /// disabled around the write and re-enabled before the SDK's flag is returned.
        /// </summary>
        private bool PerformSetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess)
        {
            try
            {
                _zk.EnableDevice(_machineNumber, false);
                _zk.SetStrCardNumber(RFIDCardnumber);
                LogMessage("PerformSetUserInfo: " + MachineNumber + "; " + dwEnrollNumber.ToString() + "; " + name + "; " + privilege + "; " + enabled);
                bool result = false;
                result = _zk.SSR_SetUserInfo(MachineNumber, dwEnrollNumber.ToString(), name, password, privilege, enabled);
                if(result == false)
                {
                    int err = 0;
                    _zk.GetLastError(ref err);
                    LogMessage("result: " + result);
                }
                LogMessage("result: " + result);                
                _zk.EnableDevice(_machineNumber, true);
                return result;
            }
            catch
            {
                _lastError = LastError.setUserInfo;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }


        /// <summary>
        /// Bare reconnect: it sets the password, if there is one, and opens the link. Unlike
        /// ConnectEthernet, it leaves the Connected property alone, does not register for events or
        /// read the biometric option, and on failure records connectingSdkDll without raising
        /// ErrorConnectingDevice. A refused Connect_Net is turned into an exception so it reaches
        /// the same catch.
        /// </summary>
        private bool ConnectEthernetWithoutRelease()
        {
            bool result = false;
            try
            {
                if (_password != 0)
                {
                    _zk.SetCommPassword(_password);
                }
                result = _zk.Connect_Net(_ip, _port);
                if (result == false)
                {
                    throw new Exception();
                }
                _connected = true;
                return result;
            }
            catch (Exception)
            {
                _lastError = LastError.connectingSdkDll;
                _lastErrorString = GetStringFromLastError();
                return false;
            }
        }
        /// <summary>
        /// Reads every user on the terminal into one table. ReadAllUserID loads the user list,
        /// ReadAllTemplate is called when fingerprints are wanted, and SSR_GetAllUserInfo then
        /// yields users one at a time. For each user it collects the card and, when asked,
        /// fingerprints 0 to 9, the face at index 50 and type-8 templates from
        /// BatchDownloadBioTemplates. A failed ReadAllUserID triggers one disconnect, a two-second
        /// wait and a reconnect before the read is tried again. An exception re-enables the
        /// terminal, raises ErrorConnectingDevice and returns null.
        /// </summary>
        private DataTable BuildAllUserInfoTable(bool getFingerPrints, bool getFaces, bool getPalm)
        {
            DataTable dtRetVal;
            try
            {
                dtRetVal = AccessUtils.AccessUtils.GenerateUserInformationTable();
                // Disabled for the whole read; the normal path and the catch both re-enable it.
                _zk.EnableDevice(MachineNumber, false);

                this.LogMessage("BuildAllUserInfoTable iFace: getFingerPrints: " + getFingerPrints + ", getFingerPrints: " + getFingerPrints + ", _machineNumber: " + _machineNumber);


                bool isUserReaded = _zk.ReadAllUserID(_machineNumber);                

                if (isUserReaded == false)
                {
                    Disconnect();
                    Thread.Sleep(2000);//aguarda 2 segundo antes de tentar conectar de novo
                    if (ConnectEthernet() == false)
                    {
                        this.LogMessage("Error connect to device");
                        return dtRetVal;
                    }
                    else
                    {
                        Thread.Sleep(2000);//aguarda 2 segundo antes de tentar conectar de novo
                        isUserReaded = _zk.ReadAllUserID(_machineNumber);
                    }
                }

                if (isUserReaded)
                {
                        bool readFP = false;
                        if (getFingerPrints)
                        {
                            readFP = _zk.ReadAllTemplate(MachineNumber);
                        }
                        string sEnrollNumber = "";
                        string sName = string.Empty;
                        string sPassword = string.Empty;
                        int iPrivilege = -1;
                        Boolean enabled = false;
                        string sCardNumber = "";
                        // Each call advances to the next user loaded by ReadAllUserID and returns
                        // false after the last one, ending the loop.
                        while (_zk.SSR_GetAllUserInfo(MachineNumber, out sEnrollNumber, out sName, out sPassword, out iPrivilege, out enabled))
                        {
                            //GET FINGERPRINTS
                            _zk.GetStrCardNumber(out sCardNumber);
                            DataTable auxFingerTable = AccessUtils.AccessUtils.GenerateFingerTable();
                            if (getFingerPrints)
                            {
                                string tmpData = string.Empty;
                                int tmpLength = -1;
                                for (int i = 0; i < 10; i++)
	                            {
		                            int iFlag = 0;
                                    // A failure on one finger is swallowed, so the remaining
                                    // fingers and users are still read.
                                    try
                                    {
                                        if (_zk.GetUserTmpExStr(MachineNumber, sEnrollNumber, i, out iFlag, out tmpData, out tmpLength))
                                        {
                                            auxFingerTable.Rows.Add(i, tmpData, tmpLength, new byte[0]);
                                        }
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            //GET FACES                            
                            DataTable facesTable = AccessUtils.AccessUtils.GenerateFacesTable();
                            if (getFaces)
                            {
                                string faceData = string.Empty;
                                int faceLenght = -1;
                                int faceIndex = 50;
                                if (_zk.GetUserFaceStr(MachineNumber, sEnrollNumber, faceIndex, ref faceData, ref faceLenght))
                                {
                                    this.LogMessage("GetUserFaceStr, dwEnrollNumber: " + sEnrollNumber);
                                    facesTable.Rows.Add(faceIndex, faceData, faceLenght, new byte[0]);
                                }
                            }

                            //GET PALM
                            DataTable palmTable = AccessUtils.AccessUtils.GeneratePalmTable();
                            if (getPalm)
                            {
                                List<BioTemplate> bioTempleteList = new List<BioTemplate>();
                                // Type 8 matches the Type=8 records that SetPalm writes.
                                List<string> list = BatchDownloadBioTemplates(8, sEnrollNumber);
                                for (int i = 0; i < list.Count; i++)
                                {
                                    // The first line of each buffer is skipped, so it is treated
                                    // as a header; every later line is one comma-separated
                                    // template record.
                                    string[] lines = list[i].Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                                    for (int k = 1; k < lines.Length; k++)
                                    {
                                        BioTemplate bio = new BioTemplate();
                                        GetBioTemplateFromBuffer(lines[k], ref bio);
                                        bioTempleteList.Add(bio);
                                    }
                                }
                                
                                foreach (BioTemplate biot in bioTempleteList)
                                {
                                    // Palm rows hold the template index, the template text and its
                                    // character count.
                                    palmTable.Rows.Add(biot.template_no_index, biot.template_data, biot.template_data.Length);
                                }
                            }                            
                            dtRetVal.Rows.Add(sEnrollNumber, sName, sPassword, iPrivilege, enabled, sCardNumber, auxFingerTable, true, 0, facesTable, palmTable);
                        }
                }


                _zk.EnableDevice(MachineNumber, true);
                return dtRetVal;
            }
            catch (Exception exc)
            {
                _zk.EnableDevice(MachineNumber, true);
                this.LogMessage("BuildAllUserInfoTable iFace: exception: " + exc.Message, exc);
                _lastError = LastError.getAllUserData;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }                        
        }

        /// <summary>
        /// Splits one comma-separated record into ten fields by repeatedly taking the text before
        /// the first comma and then cutting the buffer just past that comma. Fields 5 and 6 are
        /// joined with a dot into version, so "5" and "0" give "5.0". Numeric fields go through
        /// int.Parse, which throws on non-numbers; inside BuildAllUserInfoTable that ends the whole
        /// read with null.
        /// </summary>
        private void GetBioTemplateFromBuffer(string buffer, ref BioTemplate bioTemplate)
        {
            for (int i = 1; i <= 10; i++)
            {
                string text;
                if (buffer.IndexOf(',') > 0)
                {
                    text = buffer.Substring(0, buffer.IndexOf(','));
                }
                else
                {
                    // When no comma is left, IndexOf returns -1 and the whole remainder becomes
                    // the field. The Substring below then keeps the buffer as it is, since -1 + 1
                    // is 0.
                    text = buffer;
                }
                switch (i)
                {
                    case 1:
                        bioTemplate.pin = text;
                        break;
                    case 2:
                        bioTemplate.valid_flag = int.Parse(text);
                        break;
                    case 3:
                        bioTemplate.is_duress = int.Parse(text);
                        break;
                    case 4:
                        bioTemplate.bio_type = int.Parse(text);
                        break;
                    case 5:
                        bioTemplate.version = text;
                        break;
                    case 6:
                        bioTemplate.version = bioTemplate.version + "." + text;
                        break;
                    case 7:
                        bioTemplate.data_format = int.Parse(text);
                        break;
                    case 8:
                        bioTemplate.template_no = int.Parse(text);
                        break;
                    case 9:
                        bioTemplate.template_no_index = int.Parse(text);
                        break;
                    case 10:
                        bioTemplate.template_data = text;
                        break;
                }
                buffer = buffer.Substring(buffer.IndexOf(',') + 1);
            }
        }
        /// <summary>
        /// Downloads Pers_Biotemplate rows of one biometric type as a single text buffer. Type 1 is
        /// fetched for all users; any other type is limited to enrollNumber by a tab-separated
        /// criteria string, for example Pin=7, a tab, then Type=8. The buffer is sized from the row
        /// count, and the read is tried up to three times. The returned list holds that one buffer
        /// on success and is empty otherwise.
        /// </summary>
        private List<string> BatchDownloadBioTemplates(int aBioType, string enrollNumber)
        {
            int batchSize = 50;
            int progress = 2;
            List<string> list = new List<string>();

            string aCriteria;
            if (aBioType == 1)
            {
                aCriteria = string.Format("Type={0}", aBioType);
            }
            else
            {
                aCriteria = string.Format("Pin={0}\tType={1}", enrollNumber, aBioType);
            }
            // Count of matching rows, used to size the receive buffer below.
            int dataCount = _zk.SSR_GetDeviceDataCount("Pers_Biotemplate", aCriteria, "");

            int bufferFactor;
            switch (aBioType)
            {
                case 1:
                    bufferFactor = 1;
                    break;
                case 2:
                    bufferFactor = 12;
                    break;
                case 7:
                    bufferFactor = 3;
                    break;
                case 8:
                    bufferFactor = 6;
                    break;
                default:
                    bufferFactor = 0;
                    break;
            }
            string aBuffer = string.Empty;
            int bufferSize = 0;
            bool isDataRead = true;
            int retry = 0;
            // retry goes 0, 1, 2: the first and second failures increment it, and a third failure
            // with retry at 2 leaves the loop, so there are three attempts in all.
            while (true)
            {
                aBuffer = string.Empty;
                // For type 8 with 2 matching rows the size is 2 * 3500 * 6 = 42000. A type outside
                // the switch, or a count of 0, gives a size of 0.
                bufferSize = dataCount * 3500 * bufferFactor;
                string aOptions = string.Empty;
                try
                {
                    isDataRead = _zk.SSR_GetDeviceData(MachineNumber, out aBuffer, bufferSize, "Pers_Biotemplate", "*", aCriteria, aOptions);
                }
                catch
                {
                    // An SDK exception counts as a failed attempt and is retried like a false
                    // return.
                    isDataRead = false;
                    int errorCode = 0;
                    _zk.GetLastError(ref errorCode);
                }
                if (isDataRead)
                {
                    break;
                }
                if (!isDataRead && retry == 2)
                {
                    break;
                }
                retry++;
            }
            // After three failures the list stays empty, and BuildAllUserInfoTable then adds no
            // palm rows for that user.
            if (isDataRead)
            {
                list.Add(aBuffer);
                if (list.Count / batchSize >= 0)
                {
                    progress += progress;
                    if (progress >= 90)
                    {
                        progress = 90;
                    }
                    batchSize += 50;
                }
            }

            return list;
        }

        /// <summary>
        /// The throw only reaches the catch, which records connectingSdkDll, raises the error event
        /// and returns an empty string.
        /// </summary>
        public override string ReadFingerPrint()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.connectingSdkDll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return string.Empty;
            }

        }

        /// <summary>
        /// Same path as ReadFingerPrint, returning an empty DataTable instead.
        /// </summary>
        public override DataTable ReadFingerPrintZKUSBv10()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.connectingSdkDll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return new DataTable();
            }

        }



        /// <summary>
        /// Reports success without contacting the terminal.
        /// </summary>
        public override bool SwitchRelay(string idDevices, int doorNumber, bool activate)
        {
            try
            {
                return true;
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Records notSupported, raises the error event and returns false; nothing is sent to the
        /// terminal.
        /// </summary>
        public override bool InitSDK()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Metodo usado para setar os periodos de tempo em que o ususario tem acesso liberado.
        /// </summary>
        /// <param name="startTime1">Hora de inicio do periodo 1 em string "10:20"</param>
        /// <param name="stopTime1">Hora de termino do periodo 1 em string "10:20"</param>
        /// <param name="startTime2">Hora de inicio do periodo 2 em string "10:20"</param>
        /// <param name="stopTime2">Hora de termino do periodo 2 em string "10:20"</param>
        /// <param name="startTime3">Hora de inicio do periodo 3 em string "10:20"</param>
        /// <param name="stopTime3">Hora de termino do periodo 3 em string "10:20"</param>
        /// <returns>
        /// True - Setado com sucesso.
        /// False - Nao possivel setar os periodos.
        /// </returns>
        public override bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.setAccessOpeningPeriodOfTime;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Neither SetCompleteUserInfo overload writes to the terminal: both record notSupported,
        /// raise ErrorConnectingDevice and return true. SetUserInfo and SetEnrollData are the calls
        /// in this class that store users and templates.
        /// </summary>
        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }
        public override bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Raises a notSupported error event and then answers with GetGeneralLogData(false, ...).
        /// Every call therefore returns all records on the terminal, not only new ones, and the two
        /// dates play no part because byPeriod is false.
        /// </summary>
        public override DataTable GetNewRecords()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return this.GetGeneralLogData(false, DateTime.Now, DateTime.Now);
            }
        }

        /// <summary>
        /// Restart by device id records notSupported and returns true; Restart() without arguments
        /// sends the real restart command.
        /// </summary>
        public override bool Restart(string idDevice)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Records notSupported and returns true; UnlockDoor(delay, doorNumber) is the overload
        /// that calls ACUnlock.
        /// </summary>
        public override bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Card numbers reach this class through OnHIDNum. This call only records notSupported and
        /// returns false.
        /// </summary>
        public override bool ReadCard()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Per-day schedules are not written here; SetTZInfo, SetUserTZ and SetGroupTZ handle time
        /// zones. Records notSupported and returns true.
        /// </summary>
        public override bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3, int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2, int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3, int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2, int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Records notSupported and returns true without contacting the terminal.
        /// </summary>
        public override bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId)
        {
            try
            {
                throw new Exception();
            }
            catch (Exception)
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint)
        {
            try
            {
                // Same write as the other SetEnrollData overloads; PerformSetEnrollData catches
                // its own exceptions and returns false.
                return PerformSetEnrollData(dwEnrollNumber, dwBackupNumber, dwMachinePrivilege, dwEnrollData, dwPassword, templateBytes);
            }
            catch
            {
                _lastError = LastError.connectingSdkDll;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        /// <summary>
        /// Returns the text the SDK gives for the work code. It returns an empty string when the
        /// SDK refuses or when workCodeId is not a number. In the second case Convert.ToInt32
        /// throws, which only sets _lastError and raises no error event.
        /// </summary>
        public override string getWorkCode(string workCodeId)
        {
            try
            {
                string result = "";
                if(this._zk.SSR_GetWorkCode(Convert.ToInt32(workCodeId), out result))
                {
                    return result;
                }
                else
                {
                    _zk.GetLastError(ref _errorCode);
                    this.LogMessage("Error getWorkCode: " + _errorCode);
                }
            }
            catch (Exception){
                _lastError = LastError.getWorkCode;
                _lastErrorString = GetStringFromLastError();
            }
            return "";
        }
        /// <summary>
        /// Returns "ok" on success and an empty string otherwise, so callers test the string, not a
        /// bool. An id that cannot be parsed sets setWorkCode as the last error without raising an
        /// event.
        /// </summary>
        public override string setWorkCode(string workCodeId, string workCodeName)
        {
            try
            {                
                 if(this._zk.SSR_SetWorkCode(Convert.ToInt32(workCodeId), workCodeName))
                 {
                     return "ok";
                 }
                 else
                 {
                     _zk.GetLastError(ref _errorCode);
                     this.LogMessage("Error getWorkCode: " + _errorCode);
                 }
            }
            catch (Exception){
                _lastError = LastError.setWorkCode;
                _lastErrorString = GetStringFromLastError();
            }
            return "";
        }
        /// <summary>
        /// The id "-1" clears all work codes with SSR_ClearWorkCode; any other id is parsed and
        /// only that work code is deleted. The result is "ok" or an empty string, as in
        /// setWorkCode.
        /// </summary>
        public override string deleteWorkCode(string workCodeId)
        {
            try
            {
                if (workCodeId == "-1")
                {
                    if (this._zk.SSR_ClearWorkCode())
                    {
                        return "ok";
                    }
                    else
                    {
                        _zk.GetLastError(ref _errorCode);
                        this.LogMessage("Error getWorkCode: " + _errorCode);
                    }
                }
                else
                {
                    if (this._zk.SSR_DeleteWorkCode(Convert.ToInt32(workCodeId)))
                    {
                        return "ok";
                    }
                    else
                    {
                        _zk.GetLastError(ref _errorCode);
                        this.LogMessage("Error getWorkCode: " + _errorCode);
                    }
                }
            }
            catch (Exception){
                _lastError = LastError.deleteWorkCode;
                _lastErrorString = GetStringFromLastError();
            }
            return "";
        }

        /// <summary>
        /// The tag read and write, enroll-with-return, card-with-return, system-info and config
        /// members below record notSupported and raise the error event. By return type they give an
        /// empty string, false or null.
        /// </summary>
        public override string ReadTag()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        public override bool WriteTag(string tagNumber)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }

        public override byte[] StartEnrollWithReturn(int userId, int fingerID)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return null;
            }
        }

        public override string ReadCardWithReturn()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        public override string ReadSystemInfo()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

        public override string ReadConfig()
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return "";
            }
        }

       



        /// <summary>
        /// Network settings are not sent to the terminal; notSupported is recorded and true is
        /// returned.
        /// </summary>
        public override bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Multi-card groups are not written. This member and deleteInbioMultiCard record
        /// notSupported and return true.
        /// </summary>
        public override bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        public override bool deleteInbioMultiCard(string index, string group)
        {
            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return true;
            }
        }

        /// <summary>
        /// Writes one palm template as a Pers_Biotemplate row in tab-separated key=value form
        /// through SSR_SetDeviceData. Type=8 is the type BuildAllUserInfoTable reads back through
        /// BatchDownloadBioTemplates. index becomes the Index field and the other fields are fixed.
        /// There is no try/catch, so SDK exceptions reach the caller.
        /// </summary>
        public override bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template)
        {
            string aData = string.Format("Pin={0}\tValid=1\tDuress=0\tType=8\tMajorVer=5\tMinorVer=0\tFormat=0\tNo=0\tIndex={1}\tTmp={2}", dwEnrollNumber, index, template);
            return _zk.SSR_SetDeviceData(machineNumber, "Pers_Biotemplate", aData, "");
        }



        public override bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult)
        {
            // Assigned before the try because an out parameter must be set on every path,
            // including the notSupported return of false.
            strResult = "";

            try
            {
                throw new Exception();
            }
            catch
            {
                _lastError = LastError.notSupported;
                _lastErrorString = GetStringFromLastError();
                ErrorConnectingDevice(this, new DeviceConnErrorEventArgs(_idDevice, _name, _ip, DateTime.Now, _lastErrorString));
                return false;
            }
        }            
        #endregion
    }
}
