/*
 * Declares the value types the connectors share: the device and error enums, the event-argument
 * classes raised through DeviceConnection's event fields, holders for biometric data, and the
 * per-day access periods. Every event-argument class derives from DeviceConnEventArgs, which
 * stamps the terminal's id, name and IP. Each of these classes keeps its values in get-only
 * properties set once in its constructor. DayScheduleBlock also turns a week of blocks into the
 * digit string of a ZK time zone.
 */
using System;
using System.Collections;
using System.Text;

namespace DeviceConnections
{
    #region Enums
    public enum DevicesType
    {
        ZK
    }

    public enum TimeTrackDevicesType
    {
        ZK
    }

    /// <summary>
    /// Each member has a text in DeviceConnection's static table; the first, beepError, is also the
    /// value a new _lastError field starts with.
    /// </summary>
    public enum LastError
    {
        beepError,
        cancelOperation,
        cannotPutAcquireMode,
        changeDeviceState,
        clearAdmins,
        clearAllData,
        clearLcd,
        clearLog,
        connectedDevice,
        connectingSdkDll,
        deleteEnrollData,
        deleteWorkCode,
        deviceInfo,
        firmwareVersion,
        getAllUserData,
        getDeviceStatus,
        getEnrollDataStr,
        getGeneralLogData,
        getUserInfo,
        getWorkCode,
        identify,
        notSupported,
        playSound,
        productCode,
        releaseMovimentsOnBuffer,
        restartException,
        setAccessOpeningPeriodOfTime,
        setCardNumberInDevice,
        setDeviceTime,
        setEnrollData,
        setUserInfo,
        setUserTZ,
        setWorkCode,
        unlockDoor,
        writeToLcd
    }
    #endregion

    #region Event Args
    public class DeviceConnEventArgs : EventArgs
    {
        /// <summary>
        /// These are the same three values DeviceConnection.LogMessage prints on each line.
        /// </summary>
        public string IdDevice { get; }
        public string Name { get; }
        public string Ip { get; }

        public DeviceConnEventArgs(string idDevice, string name, string ip)
        {
            IdDevice = idDevice;
            Name = name;
            Ip = ip;
        }
    }

    public class DeviceConnVerifyEventArgs : DeviceConnEventArgs
    {
        /// <summary>
        /// An int here, while the general log and user tables keep EnrollNumber as a string.
        /// </summary>
        public int EnrollNumber { get; }
        public int VerifyMethod { get; }
        public DateTime TimeOccurred { get; }
        public int AttState { get; }
        public string WorkCode { get; }
        public string CardNumber { get; }
        public int DoorNumber { get; }
        public int EventType { get; }

        public DeviceConnVerifyEventArgs(string idDevice, string name, string ip, int enrollNumber, int verifyMethod, DateTime timeOccurred, int attState, string workCode, string cardNumber, int doorNumber, int eventType)
            : base(idDevice, name, ip)
        {
            EnrollNumber = enrollNumber;
            VerifyMethod = verifyMethod;
            TimeOccurred = timeOccurred;
            AttState = attState;
            WorkCode = workCode;
            CardNumber = cardNumber;
            DoorNumber = doorNumber;
            EventType = eventType;
        }
    }

    public class DeviceConnNotVerifyEventArgs : DeviceConnEventArgs
    {
        public DateTime TimeOccurred { get; }

        public DeviceConnNotVerifyEventArgs(string idDevice, string name, string ip, DateTime timeOccurred)
            : base(idDevice, name, ip)
        {
            TimeOccurred = timeOccurred;
        }
    }

    public class FingerEventArgs : DeviceConnEventArgs
    {
        public int Score { get; }

        public FingerEventArgs(string idDevice, string name, string ip, int score)
            : base(idDevice, name, ip)
        {
            Score = score;
        }
    }

    public class RFIDCardVerifyEventArgs : DeviceConnEventArgs
    {
        /// <summary>
        /// A uint here, while DeviceConnVerifyEventArgs keeps CardNumber and the user table keeps
        /// RFIDCard as strings.
        /// </summary>
        public uint CardNumber { get; }

        public RFIDCardVerifyEventArgs(string idDevice, string name, string ip, uint cardNumber)
            : base(idDevice, name, ip)
        {
            CardNumber = cardNumber;
        }
    }

    public class DeviceConnErrorEventArgs : DeviceConnEventArgs
    {
        public DateTime Time { get; }
        public string Error { get; }

        public DeviceConnErrorEventArgs(string idDevice, string name, string ip, DateTime time, string error)
            : base(idDevice, name, ip)
        {
            Time = time;
            Error = error;
        }
    }
    #endregion

    #region Biometrics
    /// <summary>
    /// Public fields that all start false until a connector sets them.
    /// </summary>
    public class SupportBiometricType
    {
        public bool fp_available;
        public bool face_available;
        public bool fingerVein_available;
        public bool palm_available;
    }

    /// <summary>
    /// One record of the terminal's Pers_Biotemplate table.
    /// </summary>
    public class BioTemplate
    {
        public string pin;
        public int valid_flag;
        public int is_duress;
        public int bio_type;
        public string version;
        public int data_format;
        public int template_no;
        public int template_no_index;
        public string template_data;
    }
    #endregion

    #region Time Zones
    /// <summary>
    /// The access periods of one day: up to three, each a start and a stop time.
    /// </summary>
    public class DayScheduleBlock
    {
        /// <summary>
        /// Unset times stay DateTime.MinValue, which GetTZStringZK formats as "0000", so an unused
        /// period writes the same "00000000" as a missing day.
        /// </summary>
        public DateTime StartTime1 { get; set; }
        public DateTime StopTime1 { get; set; }
        public DateTime StartTime2 { get; set; }
        public DateTime StopTime2 { get; set; }
        public DateTime StartTime3 { get; set; }
        public DateTime StopTime3 { get; set; }

        /// <summary>
        /// Week string of a ZK time zone for one period (1 to 3): Sunday to Saturday, start and stop as HHmm.
        /// </summary>
        /// <param name="weekTimeZone">DayScheduleBlock of each DayOfWeek.</param>
        /// <param name="period">Period of the day, 1 to 3.</param>
        /// <returns>56 digits, "00000000" for a day without a block.</returns>
        public string GetTZStringZK(Hashtable weekTimeZone, int period)
        {
            StringBuilder sb = new StringBuilder();
            // DayOfWeek runs from Sunday 0 to Saturday 6, so seven days of eight digits make the
            // 56-digit result.
            for (DayOfWeek day = DayOfWeek.Sunday; day <= DayOfWeek.Saturday; day++)
            {
                // Keys must be boxed DayOfWeek values: a key stored as the int 0 does not equal
                // DayOfWeek.Sunday in the Hashtable, and a value that is not a DayScheduleBlock
                // also becomes null. A null weekTimeZone throws here.
                DayScheduleBlock block = weekTimeZone[day] as DayScheduleBlock;
                if (block == null)
                {
                    sb.Append("00000000");
                    continue;
                }
                // Any period other than 1 or 2, such as 0 or 4, reads the third pair. The blocks
                // come from weekTimeZone, not from this instance's own times.
                DateTime start = period == 1 ? block.StartTime1 : period == 2 ? block.StartTime2 : block.StartTime3;
                DateTime stop = period == 1 ? block.StopTime1 : period == 2 ? block.StopTime2 : block.StopTime3;
                // HH is the 24-hour clock and seconds are dropped: Monday 08:30:45 to 12:00 in
                // period 1 appends "08301200".
                sb.Append(start.ToString("HHmm")).Append(stop.ToString("HHmm"));
            }
            return sb.ToString();
        }
    }
    #endregion
}
