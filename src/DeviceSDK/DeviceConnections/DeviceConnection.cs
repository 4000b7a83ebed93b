/*
 * Keeps a terminal's settings in protected fields for the connectors that derive from it, and
 * fixes the operations each of them must implement. A subclass sets _lastError when a call fails,
 * and GetStringFromLastError turns that value into text through a static table shared by all
 * instances. The events are public delegate fields that start with an empty handler, so a
 * connector can invoke them whether or not a caller has added one. LogMessage prints a local-time
 * line tagged with the terminal's id, name and IP.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace DeviceConnections
{
    /// <summary>
    /// Base of every terminal connector: keeps the terminal's settings, logs, reports errors and
    /// raises the terminal's real-time events to the caller.
    /// </summary>
    public abstract class DeviceConnection
    {
        #region Local Vars
        /// <summary>
        /// These settings are copied in by the constructor and never changed here; in this class
        /// only _idDevice, _name and _ip (in LogMessage) and _machineNumber (through MachineNumber)
        /// are read.
        /// </summary>
        protected string _idDevice;
        protected string _name;
        protected string _location;
        protected int _password;
        protected string _ip;
        protected int _port;
        protected bool _enable;
        protected int _machineNumber;
        protected bool _timeDevice;
        protected bool _accessDevice;
        protected bool _isAdms;
        protected string _serialNumber;
        protected bool _deleteMovimentsAfterImport;
        protected bool _isIntegrated;
        protected bool _needCardConversion;
        protected bool _needSentTwoCards;
        protected int _numberToAddTwoCards;

        /// <summary>
        /// Changed only through the Connected property in this class; nothing here sets it on
        /// connect or disconnect.
        /// </summary>
        protected bool _connected;
        /// <summary>
        /// Until a subclass assigns it, it holds the enum default beepError, so
        /// GetStringFromLastError returns the beep text even if no call has failed.
        /// </summary>
        protected LastError _lastError;
        protected string _lastErrorString = string.Empty;
        /// <summary>
        /// Neither this nor the next three fields is assigned here, so they keep their defaults
        /// (ZK, ZK, 0, null) unless a subclass sets them.
        /// </summary>
        protected DevicesType _deviceType;
        protected TimeTrackDevicesType _timeTrackDeviceType;
        protected int _timerBufferInterval;
        protected Hashtable _kspIdDevRelations;
        #endregion

        #region Events
        //Fields and not events: the connectors raise them, and a caller may not have subscribed.
        public EventHandler<DeviceConnVerifyEventArgs> UserVerify = delegate { };
        /// <summary>
        /// Since these are public fields, a caller can also assign them with =, which replaces the
        /// empty delegate and any earlier handlers; after a null assignment, invoking the field
        /// directly throws NullReferenceException.
        /// </summary>
        public EventHandler<DeviceConnNotVerifyEventArgs> UserNotVerify = delegate { };
        public EventHandler<FingerEventArgs> FingerOnDevice = delegate { };
        public EventHandler<RFIDCardVerifyEventArgs> RFIDCardVerify = delegate { };
        public EventHandler<DeviceConnErrorEventArgs> ErrorConnectingDevice = delegate { };
        #endregion

        #region Constructor
        /// <summary>
        /// Protected, so only a subclass can build one; each argument goes into its field as given,
        /// without checks, and a null id, name or IP later prints as empty in LogMessage.
        /// </summary>
        protected DeviceConnection(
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
        {
            _idDevice = idDevice;
            _name = name;
            _location = location;
            _password = password;
            _ip = ip;
            _port = port;
            _enable = enable;
            _machineNumber = machineNumber;
            _timeDevice = timeDevice;
            _accessDevice = accessDevice;
            _isAdms = isAdms;
            _serialNumber = serialNumber;
            _deleteMovimentsAfterImport = deleteMovimentsAfterImport;
            _isIntegrated = isIntegrated;
            _needCardConversion = needCardConversion;
            _needSentTwoCards = needSentTwoCards;
            _numberToAddTwoCards = numberToAddTwoCards;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Read-only: the machine number is fixed when the connector is built.
        /// </summary>
        public int MachineNumber
        {
            get { return _machineNumber; }
        }

        /// <summary>
        /// The setter is public, so both a caller and a connector can change the flag; nothing here
        /// checks it before an operation.
        /// </summary>
        public bool Connected
        {
            get { return _connected; }
            set { _connected = value; }
        }
        #endregion

        #region Functions
        public void LogMessage(string message)
        {
            Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} [{1} {2} {3}] {4}", DateTime.Now, _idDevice, _name, _ip, message);
        }

        /// <summary>
        /// The exception is joined by string concatenation, which uses its ToString, so type,
        /// message and stack trace follow " - "; a null exception leaves just the message and the
        /// separator.
        /// </summary>
        public void LogMessage(string message, Exception exc)
        {
            LogMessage(message + " - " + exc);
        }

        public string GetStringFromLastError()
        {
            // The dictionary indexer throws KeyNotFoundException for a value without an entry;
            // each LastError member has one, so only a number cast into LastError outside its
            // members can fail here.
            return _lastErrorTexts[_lastError];
        }

        /// <summary>
        /// Ids as the terminal takes them in a list, ex: "1:2:3".
        /// </summary>
        public string GetZKListFormatedString(ArrayList ids)
        {
            // string.Join calls ToString on each element. A list holding only 5 gives "5" with no
            // colon, an empty list gives an empty string, and a null element leaves an empty slot,
            // as in "1::3". A null list throws NullReferenceException at ToArray.
            return string.Join(":", ids.ToArray());
        }

        /// <summary>
        /// Static, so it is built once for the type and shared by every connector; a member added
        /// to LastError needs an entry here or GetStringFromLastError throws for it.
        /// </summary>
        static readonly Dictionary<LastError, string> _lastErrorTexts = new Dictionary<LastError, string>
        {
            { LastError.beepError, "Not possible to beep." },
            { LastError.cancelOperation, "Not possible to cancel the operation." },
            { LastError.cannotPutAcquireMode, "Not possible to put the device in acquire mode." },
            { LastError.changeDeviceState, "Not possible to change the device state." },
            { LastError.clearAdmins, "Not possible to clear the administrators." },
            { LastError.clearAllData, "Not possible to clear the device data." },
            { LastError.clearLcd, "Not possible to clear the LCD." },
            { LastError.clearLog, "Not possible to clear the log." },
            { LastError.connectedDevice, "Error in the connection with the device." },
            { LastError.connectingSdkDll, "Error connecting to the device SDK." },
            { LastError.deleteEnrollData, "Not possible to delete the enroll data." },
            { LastError.deleteWorkCode, "Not possible to delete the work code." },
            { LastError.deviceInfo, "Not possible to read the device info." },
            { LastError.firmwareVersion, "Not possible to read the firmware version." },
            { LastError.getAllUserData, "Not possible to read the users." },
            { LastError.getDeviceStatus, "Not possible to read the device status." },
            { LastError.getEnrollDataStr, "Not possible to read the enroll data." },
            { LastError.getGeneralLogData, "Not possible to read the log." },
            { LastError.getUserInfo, "Not possible to read the user." },
            { LastError.getWorkCode, "Not possible to read the work code." },
            { LastError.identify, "Not possible to start the identify mode." },
            { LastError.notSupported, "Operation not supported by this device." },
            { LastError.playSound, "Not possible to play the sound." },
            { LastError.productCode, "Not possible to read the product code." },
            { LastError.releaseMovimentsOnBuffer, "Not possible to release the moviments on buffer." },
            { LastError.restartException, "Not possible to restart the device." },
            { LastError.setAccessOpeningPeriodOfTime, "Not possible to set the access periods of time." },
            { LastError.setCardNumberInDevice, "Not possible to set the card number in the device." },
            { LastError.setDeviceTime, "Not possible to set the device time." },
            { LastError.setEnrollData, "Not possible to set the enroll data." },
            { LastError.setUserInfo, "Not possible to set the user." },
            { LastError.setUserTZ, "Not possible to set the time zone." },
            { LastError.setWorkCode, "Not possible to set the work code." },
            { LastError.unlockDoor, "Not possible to unlock the door." },
            { LastError.writeToLcd, "Not possible to write to the LCD." },
        };
        #endregion

        #region Functions To Implement
        /// <summary>
        /// Each connector must override every member below, even ones its terminal cannot do;
        /// LastError.notSupported and its text cover reporting such a case.
        /// </summary>
        public abstract bool CheckConnection();
        public abstract bool ConnectEthernet();
        public abstract bool ConnectCOM();
        public abstract bool Disconnect();
        public abstract bool EnableDevice(bool enable);
        public abstract bool Restart();
        public abstract bool ClearAdministrators();
        public abstract bool ClearLog(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract bool ClearAllData();
        public abstract bool SetDeviceTime(int timeZoneGMT);
        public abstract bool CancelOperation();
        public abstract bool StartIdentifyMode();
        public abstract bool StartEnroll(int userId, int fingerID);
        /// <summary>
        /// Two more SetEnrollData overloads follow, one adding templateBytes and one further down
        /// also taking a fingerprint version; the example calls this five-argument form with a
        /// template string.
        /// </summary>
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword);
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes);
        public abstract bool SetFace(int machineNumber, int dwEnrollNumber, int faceIndex, string strFaceData, int length);
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, string startTime, string endTime);
        /// <summary>
        /// Differs from the form above by hasAccess and group; group is a string here, while the
        /// user table from AccessUtils types Group as int.
        /// </summary>
        public abstract bool SetUserInfo(int dwEnrollNumber, string name, string password, int privilege, bool enabled, string RFIDCardnumber, bool hasAccess, string group, string startTime, string endTime);
        public abstract DataTable GetUserInfo(int dwEnrollNumber);
        public abstract DataTable GetAllUserInfo();
        /// <summary>
        /// The flags name fingerprints, faces and palms, the three nested-table columns of the user
        /// table.
        /// </summary>
        public abstract DataTable GetAllUserInfo(bool getFingerPrints, bool getFaces, bool getPalm);
        public abstract int GetDeviceInfo(int dwInfo);
        public abstract string FirmwareVersion();
        public abstract string ProductCode();
        public abstract bool Beep(int delayMS);
        public abstract bool PlaySound(int index);
        public abstract bool ClearLCD();
        public abstract bool WriteToLCD(int row, int col, string text);
        public abstract int GetDeviceStatus(int dwInfo);
        /// <summary>
        /// byPeriod tells whether the two dates bound the read; ClearLog takes the same three
        /// arguments.
        /// </summary>
        public abstract DataTable GetGeneralLogData(bool byPeriod, DateTime startDate, DateTime endDate);
        public abstract bool DeleteEnrollData(int dwEnrollnumber, int dwBackupNumber);
        public abstract DataTable GetEnrollDataStr(int dwEnrollNumber, int dwEMachineNumber, int dwBackupNumber);
        /// <summary>
        /// The only member here that returns void, so a caller gets no success flag from it.
        /// </summary>
        public abstract void SetCardNumber(int index, uint cardNumber);
        public abstract bool RefreshData();
        public abstract bool ReleaseMovimentsOnBuffer();
        public abstract bool StartRealTimeReads();
        public abstract bool StopRealTimeReads();
        public abstract bool RemoveIDFromHashTable(string key);
        public abstract bool UnlockDoor(int delay, int doorNumber);
        /// <summary>
        /// SetUserTZ and SetGroupTZ take their time zone ids as an ArrayList, the same input
        /// GetZKListFormatedString joins into a colon list.
        /// </summary>
        public abstract bool SetUserTZ(int enrollNumber, ArrayList timeZoneIds);
        public abstract bool EnableUser(int enrollNumber, bool enable);
        public abstract bool SetUserGroup(int enrollNumber, string idGroup, int userGroup);
        public abstract bool SetGroupTZ(int groupId, ArrayList timeZoneIds);
        /// <summary>
        /// weekTimeZone has the name and type of the table DayScheduleBlock.GetTZStringZK reads,
        /// keyed by DayOfWeek with one DayScheduleBlock per day.
        /// </summary>
        public abstract bool SetTZInfo(int timeZoneNumber, Hashtable weekTimeZone);
        public abstract string ReadFingerPrint();
        public abstract DataTable ReadFingerPrintZKUSBv10();
        public abstract bool SwitchRelay(string idDevices, int doorNumber, bool activate);
        public abstract bool InitSDK();
        public abstract bool SetAccessPeriodOfTime(DateTime startTime1, DateTime stopTime1, DateTime startTime2, DateTime stopTime2, DateTime startTime3, DateTime stopTime3);
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, byte[] faceTemplates);
        /// <summary>
        /// Differs from the form above only by scheduleGroup, placed before faceTemplates.
        /// </summary>
        public abstract bool SetCompleteUserInfo(int enrollNumber, string name, int password, bool enabled, int privilege, uint RFIDCardnumber, int numberOfFingers, byte[] templates, int rfidCustomID, int scheduleGroup, byte[] faceTemplates);
        public abstract DataTable GetNewRecords();
        public abstract bool Restart(string idDevice);
        public abstract bool UnlockDoor(string idDevice, int delay, int doorNumber, bool manualClosing);
        public abstract bool ReadCard();
        /// <summary>
        /// After the id come 30 ints: three for each weekday from Sunday to Saturday (21), then
        /// three for each of three holiday entries (9).
        /// </summary>
        public abstract bool SetTimeZone(string idTimeZone, int Sun1, int Sun2, int Sun3, int Mon1, int Mon2, int Mon3, int Tue1, int Tue2, int Tue3, int Wed1, int Wed2, int Wed3, int Thu1, int Thu2, int Thu3, int Fri1, int Fri2, int Fri3, int Sat1, int Sat2, int Sat3, int Hol1Time1, int Hol1Time2, int Hol1Time3, int Hol2Time1, int Hol2Time2, int Hol2Time3, int Hol3Time1, int Hol3Time2, int Hol3Time3);
        public abstract bool SetUserAuthorize(string idEmployee, string idTimeZone, int AuthorizeDoorId);
        /// <summary>
        /// Adds versionFingerPrint to the six-argument SetEnrollData form.
        /// </summary>
        public abstract bool SetEnrollData(int dwEnrollNumber, int dwBackupNumber, int dwMachinePrivilege, string dwEnrollData, int dwPassword, byte[] templateBytes, int versionFingerPrint);
        /// <summary>
        /// The work code calls return a string rather than a bool, so they report no success flag.
        /// </summary>
        public abstract string getWorkCode(string workCodeId);
        public abstract string setWorkCode(string workCodeId, string workCodeName);
        public abstract string deleteWorkCode(string workCodeId);
        public abstract string ReadTag();
        public abstract bool WriteTag(string tagNumber);
        public abstract byte[] StartEnrollWithReturn(int userId, int fingerID);
        public abstract string ReadCardWithReturn();
        public abstract string ReadSystemInfo();
        public abstract string ReadConfig();
        public abstract bool SetConfigurations(bool dhcp, bool useServer, bool syncTime, string ipAddress, string gateway, string subnetMask, string serverIP, string port);
        public abstract bool setInbioMultiCard(string index, string doorId, string group1, string group2, string group3, string group4, string group5);
        public abstract bool deleteInbioMultiCard(string index, string group);
        public abstract bool SetPalm(int machineNumber, int dwEnrollNumber, int index, string template);
        /// <summary>
        /// The only member with an out parameter: the result text comes back in strResult beside
        /// the bool.
        /// </summary>
        public abstract bool InbioData(int type, string tableName, string data, string filter, string options, out string strResult);
        #endregion
    }
}
