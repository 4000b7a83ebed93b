// Stand-in for ZKTeco's zkemkeeper SDK and the terminal behind it: an in-memory terminal with the members ZKUniversalConnector calls.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace zkemkeeper
{
    /// <summary>
    /// Keeps a whole terminal in memory (users, fingerprints, faces, generic data tables, the
    /// attendance log, work codes and time zones) in public collections that tests can read and
    /// seed directly. Every call except the comm-password, card-buffer and error getters checks the
    /// connection first, and failures store a code for GetLastError. Verify, PlaceFinger and
    /// ShowCard play a person at the terminal, and the events they raise reach subscribers only
    /// after Connect_Net and RegEvent.
    /// </summary>
    public class CZKEM
    {
        #region Terminal State
        public class User
        {
            public string Name, Password, Card, TimeZones;
            public int Privilege, Group;
            public bool Enabled;
        }

        public class AttRecord
        {
            public string EnrollNumber;
            public int VerifyMode, InOutMode, WorkCode;
            public DateTime Time;
        }

        public const int ErrorNoData = 0, ErrorNotConnected = -1, ErrorBadArgument = -2;

        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        public readonly Dictionary<string, Tuple<int, string>> Fingers = new Dictionary<string, Tuple<int, string>>(); //"id:finger" -> flag, template
        public readonly Dictionary<string, string> Faces = new Dictionary<string, string>(); //"id:index" -> template
        public readonly Dictionary<string, List<string>> DeviceData = new Dictionary<string, List<string>>(); //table -> tab-separated Key=Value records
        public readonly List<AttRecord> Log = new List<AttRecord>();
        public readonly Dictionary<int, string> WorkCodes = new Dictionary<int, string>();
        public readonly Dictionary<int, string> TimeZones = new Dictionary<int, string>();
        public readonly Dictionary<int, int[]> GroupTimeZones = new Dictionary<int, int[]>();
        public readonly Dictionary<int, string> Lcd = new Dictionary<int, string>();
        public readonly List<string> Sounds = new List<string>();
        public readonly Dictionary<string, string> SysOptions = new Dictionary<string, string> { { "BiometricType", "011000001" }, { "~PIN2Width", "9" } };
        public readonly Dictionary<int, int> DeviceInfo = new Dictionary<int, int> { { 2, 1 } }; //2: machine number
        public string Firmware = "Ver 6.60 stand-in", Product = "ZK stand-in", Mode = "idle";
        public int DoorUnlockedSeconds, CommKey; //CommKey: the terminal's communication password, 0 for none
        public bool DeviceEnabled = true;
        public TimeSpan ClockOffset;
        public DateTime Now { get { return DateTime.Now + ClockOffset; } }

        bool _connected;
        int _eventMask, _lastError, _commPassword;
        string _cardBuffer = string.Empty;
        Queue<string> _userCursor = new Queue<string>();
        Queue<AttRecord> _logCursor = new Queue<AttRecord>();
        #endregion

        #region Events
#pragma warning disable 67 //raised by a real terminal only
        public event Action OnFinger;
        public event Action<int> OnVerify, OnFingerFeature, OnNewUser, OnHIDNum, OnDoor, OnEmptyCard, OnKeyPress;
        public event Action<string, int, int, int, int, int, int, int, int, int, int> OnAttTransactionEx;
        public event Action<int, int, int, int, int, int, int, int, int, int> OnAttTransaction;
        public event Action<string, int, int, int> OnEnrollFingerEx;
        public event Action<int, int> OnDeleteTemplate;
        public event Action<int, int, int> OnAlarm, OnWriteCard;
        public event Action<int, int, int, int> OnEnrollFinger;
#pragma warning restore 67

        public bool RegEvent(int machineNumber, int eventMask)
        {
            if (!Online()) return false;
            _eventMask = eventMask;
            return true;
        }
        #endregion

        #region Person At The Terminal
        /// <summary>A person verifies: a known, enabled user is logged; anyone else is refused.</summary>
        public void Verify(string enrollNumber, int verifyMethod, int attState)
        {
            if (!DeviceEnabled) return;
            User user;
            if (!Users.TryGetValue(enrollNumber, out user) || !user.Enabled)
            {
                Raise(() => OnVerify?.Invoke(-1));
                return;
            }
            AttRecord record = new AttRecord { EnrollNumber = enrollNumber, VerifyMode = verifyMethod, InOutMode = attState, Time = Now };
            Log.Add(record);
            DateTime t = record.Time;
            Raise(() => OnVerify?.Invoke(int.Parse(enrollNumber)));
            Raise(() => OnAttTransactionEx?.Invoke(enrollNumber, 0, attState, verifyMethod, t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second, 0));
        }

        public void PlaceFinger(int score)
        {
            Raise(() => OnFinger?.Invoke());
            Raise(() => OnFingerFeature?.Invoke(score));
        }

        public void ShowCard(int cardNumber)
        {
            Raise(() => OnHIDNum?.Invoke(cardNumber));
        }

        /// <summary>
        /// Any non-zero mask lets every event through in this stub. On a real terminal the bits
        /// given to RegEvent choose which kinds of event are delivered.
        /// </summary>
        void Raise(Action raise)
        {
            if (_connected && _eventMask != 0) raise();
        }
        #endregion

        #region Connection
        /// <summary>
        /// Here the port is ignored, and success needs only a literal IP address plus a password
        /// set by SetCommPassword that matches CommKey. The real SDK opens a network connection to
        /// a terminal at that address and port.
        /// </summary>
        public bool Connect_Net(string ip, int port)
        {
            System.Net.IPAddress address;
            _connected = System.Net.IPAddress.TryParse(ip, out address) && _commPassword == CommKey;
            return _connected || Fail(ErrorNotConnected);
        }

        public void Disconnect()
        {
            _connected = false;
            _eventMask = 0;
        }

        public bool SetCommPassword(int commKey)
        {
            _commPassword = commKey;
            return true;
        }

        public bool GetLastError(ref int errorCode)
        {
            errorCode = _lastError;
            return true;
        }

        bool Online()
        {
            return _connected || Fail(ErrorNotConnected);
        }

        bool Fail(int errorCode)
        {
            _lastError = errorCode;
            return false;
        }
        #endregion

        #region Terminal
        public bool GetFirmwareVersion(int machineNumber, ref string version)
        {
            if (!Online()) return false;
            version = Firmware;
            return true;
        }

        public bool GetProductCode(int machineNumber, out string code)
        {
            code = Online() ? Product : string.Empty;
            return _connected;
        }

        public bool GetSysOption(int machineNumber, string option, out string value)
        {
            value = string.Empty;
            return Online() && (SysOptions.TryGetValue(option, out value) || Fail(ErrorBadArgument));
        }

        public bool GetDeviceInfo(int machineNumber, int info, ref int value)
        {
            int v;
            if (!Online()) return false;
            if (!DeviceInfo.TryGetValue(info, out v)) return Fail(ErrorBadArgument);
            value = v;
            return true;
        }

        public bool GetDeviceStatus(int machineNumber, int status, ref int value)
        {
            if (!Online()) return false;
            switch (status)
            {
                case 1: value = Users.Values.Count(u => u.Privilege > 0); break;
                case 2: value = Users.Count; break;
                case 3: value = Fingers.Count; break;
                case 6: value = Log.Count; break;
                default: return Fail(ErrorBadArgument);
            }
            return true;
        }

        public bool EnableDevice(int machineNumber, bool enable)
        {
            if (!Online()) return false;
            DeviceEnabled = enable;
            return true;
        }

        /// <summary>
        /// Only the connection is checked here. The real call makes the terminal reload its data
        /// after changes.
        /// </summary>
        public bool RefreshData(int machineNumber)
        {
            return Online();
        }

        public bool RestartDevice(int machineNumber)
        {
            if (!Online()) return false;
            Disconnect();
            DeviceEnabled = true;
            Mode = "idle";
            return true;
        }

        public bool SetDeviceTime2(int machineNumber, int year, int month, int day, int hour, int minute, int second)
        {
            if (!Online()) return false;
            ClockOffset = new DateTime(year, month, day, hour, minute, second) - DateTime.Now;
            return true;
        }

        public bool CancelOperation() { return SetMode("idle"); }

        public bool StartIdentify() { return SetMode("identify"); }

        public bool StartEnroll(int userId, int fingerID) { return SetMode("enroll " + userId + " " + fingerID); }

        bool SetMode(string mode)
        {
            if (!Online()) return false;
            Mode = mode;
            return true;
        }

        public bool ACUnlock(int machineNumber, int delay)
        {
            if (!Online()) return false;
            DoorUnlockedSeconds = delay;
            return true;
        }

        public bool Beep(int delayMS) { return Sound("beep " + delayMS); }

        public bool PlayVoiceByIndex(int index) { return Sound("voice " + index); }

        bool Sound(string sound)
        {
            if (!Online()) return false;
            Sounds.Add(sound);
            return true;
        }

        public bool ClearLCD()
        {
            if (!Online()) return false;
            Lcd.Clear();
            return true;
        }

        public bool WriteLCD(int row, int col, string text)
        {
            if (!Online()) return false;
            Lcd[row] = new string(' ', col) + text;
            return true;
        }
        #endregion

        #region Users
        public bool SetStrCardNumber(string cardNumber)
        {
            _cardBuffer = cardNumber;
            return true;
        }

        public bool GetStrCardNumber(out string cardNumber)
        {
            cardNumber = _cardBuffer;
            return true;
        }

        public int this[int index]
        {
            set { _cardBuffer = value.ToString(); }
        }

        public bool SSR_SetUserInfo(int machineNumber, string enrollNumber, string name, string password, int privilege, bool enabled)
        {
            if (!Online()) return false;
            User user;
            if (!Users.TryGetValue(enrollNumber, out user)) Users[enrollNumber] = user = new User { TimeZones = string.Empty };
            user.Name = name;
            user.Password = password;
            user.Privilege = privilege;
            user.Enabled = enabled;
            user.Card = _cardBuffer;
            return true;
        }

        public bool SSR_GetUserInfo(int machineNumber, string enrollNumber, out string name, out string password, out int privilege, out bool enabled)
        {
            User user = null;
            bool found = Online() && (Users.TryGetValue(enrollNumber, out user) || Fail(ErrorNoData));
            name = found ? user.Name : string.Empty;
            password = found ? user.Password : string.Empty;
            privilege = found ? user.Privilege : 0;
            enabled = found && user.Enabled;
            if (found) _cardBuffer = user.Card;
            return found;
        }

        public bool ReadAllUserID(int machineNumber)
        {
            if (!Online()) return false;
            _userCursor = new Queue<string>(Users.Keys);
            return true;
        }

        /// <summary>
        /// Only the connection is checked here. The real call reads the terminal's fingerprint
        /// templates into the PC-side buffer.
        /// </summary>
        public bool ReadAllTemplate(int machineNumber)
        {
            return Online();
        }

        public bool SSR_GetAllUserInfo(int machineNumber, out string enrollNumber, out string name, out string password, out int privilege, out bool enabled)
        {
            enrollNumber = _connected && _userCursor.Count > 0 ? _userCursor.Dequeue() : string.Empty;
            return SSR_GetUserInfo(machineNumber, enrollNumber, out name, out password, out privilege, out enabled);
        }

        public bool SSR_EnableUser(int machineNumber, string enrollNumber, bool enable)
        {
            return WithUser(enrollNumber, u => u.Enabled = enable);
        }

        public bool SetUserGroup(int machineNumber, int enrollNumber, int group)
        {
            return WithUser(enrollNumber.ToString(), u => u.Group = group);
        }

        public bool SetUserTZStr(int machineNumber, int enrollNumber, string timeZones)
        {
            return WithUser(enrollNumber.ToString(), u => u.TimeZones = timeZones);
        }

        public bool ClearAdministrators(int machineNumber)
        {
            if (!Online()) return false;
            foreach (User user in Users.Values) user.Privilege = 0;
            return true;
        }

        public bool ClearKeeperData(int machineNumber)
        {
            if (!Online()) return false;
            Users.Clear();
            Fingers.Clear();
            Faces.Clear();
            DeviceData.Clear();
            Log.Clear();
            return true;
        }

        bool WithUser(string enrollNumber, Action<User> change)
        {
            User user;
            if (!Online()) return false;
            if (!Users.TryGetValue(enrollNumber, out user)) return Fail(ErrorNoData);
            change(user);
            return true;
        }
        #endregion

        #region Biometrics
        public bool SetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, int flag, string template)
        {
            if (!Online()) return false;
            Fingers[enrollNumber + ":" + fingerIndex] = Tuple.Create(flag, template);
            return true;
        }

        public bool GetUserTmpExStr(int machineNumber, string enrollNumber, int fingerIndex, out int flag, out string template, out int length)
        {
            Tuple<int, string> finger = null;
            bool found = Online() && (Fingers.TryGetValue(enrollNumber + ":" + fingerIndex, out finger) || Fail(ErrorNoData));
            flag = found ? finger.Item1 : 0;
            template = found ? finger.Item2 : string.Empty;
            length = template.Length;
            return found;
        }

        public bool GetEnrollDataStr(int machineNumber, int enrollNumber, int eMachineNumber, int backupNumber, ref int flag, ref string template, ref int length)
        {
            return GetUserTmpExStr(machineNumber, enrollNumber.ToString(), backupNumber, out flag, out template, out length);
        }

        public bool SSR_DeleteEnrollData(int machineNumber, string enrollNumber, int backupNumber)
        {
            return Online() && (Fingers.Remove(enrollNumber + ":" + backupNumber) || Fail(ErrorNoData));
        }

        public bool SetUserFaceStr(int machineNumber, string enrollNumber, int faceIndex, string template, int length)
        {
            if (!Online()) return false;
            Faces[enrollNumber + ":" + faceIndex] = template;
            return true;
        }

        public bool GetUserFaceStr(int machineNumber, string enrollNumber, int faceIndex, ref string template, ref int length)
        {
            string face;
            if (!Online()) return false;
            if (!Faces.TryGetValue(enrollNumber + ":" + faceIndex, out face)) return Fail(ErrorNoData);
            template = face;
            length = face.Length;
            return true;
        }

        public bool SSR_SetDeviceData(int machineNumber, string table, string data, string options)
        {
            if (!Online()) return false;
            if (!DeviceData.ContainsKey(table)) DeviceData[table] = new List<string>();
            DeviceData[table].Add(data);
            return true;
        }

        public int SSR_GetDeviceDataCount(string table, string criteria, string options)
        {
            return Online() ? Select(table, criteria).Count : ErrorNotConnected;
        }

        /// <summary>Header line of field names, then one line of values per record, comma-separated.</summary>
        public bool SSR_GetDeviceData(int machineNumber, out string buffer, int bufferSize, string table, string fields, string criteria, string options)
        {
            buffer = string.Empty;
            if (!Online()) return false;
            List<string[][]> records = Select(table, criteria);
            if (records.Count == 0) return Fail(ErrorNoData);
            buffer = string.Join(",", records[0].Select(f => f[0])) + "\r\n"
                + string.Concat(records.Select(r => string.Join(",", r.Select(f => f[1])) + "\r\n"));
            return true;
        }

        List<string[][]> Select(string table, string criteria)
        {
            List<string> rows;
            string[][] wanted = Fields(criteria);
            return (DeviceData.TryGetValue(table, out rows) ? rows : new List<string>()).Select(Fields)
                .Where(r => wanted.All(c => r.Any(f => f[0] == c[0] && f[1] == c[1]))).ToList();
        }

        static string[][] Fields(string data)
        {
            return data.Split(new[] { '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(new[] { '=' }, 2)).ToArray();
        }
        #endregion

        #region Attendance Log
        public bool ReadGeneralLogData(int machineNumber)
        {
            return ReadLog(Log);
        }

        public bool ReadTimeGLogData(int machineNumber, string startTime, string endTime)
        {
            DateTime start = ParseTime(startTime), end = ParseTime(endTime);
            return ReadLog(Log.Where(r => r.Time >= start && r.Time <= end));
        }

        bool ReadLog(IEnumerable<AttRecord> records)
        {
            if (!Online()) return false;
            _logCursor = new Queue<AttRecord>(records);
            return _logCursor.Count > 0 || Fail(ErrorNoData);
        }

        public bool SSR_GetGeneralLogData(int machineNumber, out string enrollNumber, out int verifyMode, out int inOutMode, out int year, out int month, out int day, out int hour, out int minute, out int second, ref int workCode)
        {
            bool found = Online() && (_logCursor.Count > 0 || Fail(ErrorNoData));
            AttRecord r = found ? _logCursor.Dequeue() : new AttRecord();
            enrollNumber = r.EnrollNumber;
            verifyMode = r.VerifyMode;
            inOutMode = r.InOutMode;
            year = r.Time.Year;
            month = r.Time.Month;
            day = r.Time.Day;
            hour = r.Time.Hour;
            minute = r.Time.Minute;
            second = r.Time.Second;
            workCode = r.WorkCode;
            return found;
        }

        public bool ClearGLog(int machineNumber)
        {
            if (!Online()) return false;
            Log.Clear();
            return true;
        }

        public bool DeleteAttlogBetweenTheDate(int machineNumber, string startTime, string endTime)
        {
            DateTime start = ParseTime(startTime), end = ParseTime(endTime);
            if (!Online()) return false;
            Log.RemoveAll(r => r.Time >= start && r.Time <= end);
            return true;
        }

        static DateTime ParseTime(string time)
        {
            return DateTime.ParseExact(time, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }
        #endregion

        #region Work Codes And Time Zones
        public bool SSR_SetWorkCode(int workCodeId, string name)
        {
            if (!Online()) return false;
            WorkCodes[workCodeId] = name;
            return true;
        }

        public bool SSR_GetWorkCode(int workCodeId, out string name)
        {
            name = string.Empty;
            return Online() && (WorkCodes.TryGetValue(workCodeId, out name) || Fail(ErrorNoData));
        }

        public bool SSR_DeleteWorkCode(int workCodeId)
        {
            return Online() && (WorkCodes.Remove(workCodeId) || Fail(ErrorNoData));
        }

        public bool SSR_ClearWorkCode()
        {
            if (!Online()) return false;
            WorkCodes.Clear();
            return true;
        }

        public bool SetTZInfo(int machineNumber, int timeZoneIndex, string timeZone)
        {
            if (!Online()) return false;
            TimeZones[timeZoneIndex] = timeZone;
            return true;
        }

        public bool SSR_SetGroupTZ(int machineNumber, int group, int timeZone1, int timeZone2, int timeZone3, int holidayValid, int verifyStyle)
        {
            if (!Online()) return false;
            GroupTimeZones[group] = new[] { timeZone1, timeZone2, timeZone3, holidayValid, verifyStyle };
            return true;
        }
        #endregion
    }
}
