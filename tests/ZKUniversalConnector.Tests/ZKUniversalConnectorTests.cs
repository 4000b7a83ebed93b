using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using DeviceConnections;
using Xunit;

namespace ZKUniversalConnector.Tests
{
    public class ZKUniversalConnectorTests
    {
        #region Helpers
        static ZKUniversalConnector Create(string ip, int password = 0)
        {
            return new ZKUniversalConnector("1", "Lobby", "Main door", password, ip, 4370, true, 1, true, true, false, "SN1", false, false, false, false, 0);
        }

        static ZKUniversalConnector Connect()
        {
            ZKUniversalConnector connector = Create("127.0.0.1");
            Assert.True(connector.ConnectEthernet());
            return connector;
        }

        /// <summary>
        /// The original writer is put back in finally, so an assertion that throws inside the
        /// action does not leave Console redirected for later tests.
        /// </summary>
        static string Log(Action action)
        {
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }

        /// <summary>
        /// Subscribe before the calls under test, because only errors raised after this point are
        /// collected.
        /// </summary>
        static List<string> Errors(ZKUniversalConnector connector)
        {
            List<string> errors = new List<string>();
            connector.ErrorConnectingDevice += (s, e) => errors.Add(e.Error);
            return errors;
        }

        /// <summary>
        /// A five-second window allows for clock movement between the call under test and the
        /// comparison.
        /// </summary>
        static void AssertNear(DateTime expected, DateTime actual)
        {
            Assert.InRange((actual - expected).TotalSeconds, -5, 5);
        }
        #endregion

        #region Operations
        [Fact]
        public void Connect_ReadsBiometricSupport_AndDisconnects_BadAddressFailsLogged()
        {
            ZKUniversalConnector connector = Connect();
            Assert.True(connector.CheckConnection());
            Assert.True(connector.CheckConnect());
            Assert.Equal("011000001", connector.GetBiometricType());
            Assert.True(connector.Disconnect());
            Assert.False(connector.CheckConnection());
            Assert.False(connector.CheckConnect());

            // "door.example" is not a literal IP address, so the terminal's TryParse fails and
            // stores error -1, which the connector is expected to log as "Error ConnectEthernet:
            // -1".
            ZKUniversalConnector bad = Create("door.example");
            string log = Log(() => Assert.False(bad.ConnectEthernet()));
            Assert.Contains("Error ConnectEthernet: -1", log);
            Assert.False(bad.CheckConnect());

            // The connector's password 123 must match the terminal's CommKey for Connect_Net to
            // succeed, so the key is set on the terminal before connecting.
            ZKUniversalConnector withPassword = Create("127.0.0.1", 123);
            withPassword._zk.CommKey = 123;
            Assert.True(withPassword.ConnectEthernet());
        }

        [Fact]
        public void TerminalFacts_AnswerFromTheTerminal()
        {
            ZKUniversalConnector connector = Connect();
            connector.SetUserInfo(1, "Ana", "", 14, true, "", "", "");
            connector.SetUserInfo(2, "Rui", "", 0, true, "", "", "");
            // Adds one log record, so status 6 (log count) is 1 below. Status 1 counts users with
            // privilege above 0, which is only Ana with 14. Status 2 counts both users.
            connector._zk.Verify("2", 1, 0);

            Assert.Equal(connector._zk.Firmware, connector.FirmwareVersion());
            Assert.Equal(connector._zk.Product, connector.ProductCode());
            Assert.Equal(1, connector.GetDeviceInfo(2));
            Assert.Equal(1, connector.GetDeviceStatus(1));
            Assert.Equal(2, connector.GetDeviceStatus(2));
            Assert.Equal(1, connector.GetDeviceStatus(6));
            Assert.Equal("9", connector.GetSysOptions("~PIN2Width"));
        }

        [Fact]
        public void TerminalControl_ChangesTheTerminalsMode_RestartDisconnects()
        {
            ZKUniversalConnector connector = Connect();
            zkemkeeper.CZKEM terminal = connector._zk;
            Assert.True(connector.EnableDevice(false));
            Assert.False(terminal.DeviceEnabled);
            Assert.True(connector.RefreshData());
            Assert.True(connector.StartIdentifyMode());
            Assert.Equal("identify", terminal.Mode);
            Assert.True(connector.StartEnroll(5, 1));
            Assert.Equal("enroll 5 1", terminal.Mode);
            Assert.True(connector.CancelOperation());
            Assert.Equal("idle", terminal.Mode);
            Assert.True(connector.ReleaseMovimentsOnBuffer());

            // The terminal's RestartDevice disconnects itself, so both connection checks must
            // report false afterwards.
            Assert.True(connector.Restart());
            Assert.False(connector.CheckConnect());
            Assert.False(connector.CheckConnection());
        }

        [Fact]
        public void SetDeviceTime_SetsNowInTheZone_OutOfRangeLocal()
        {
            ZKUniversalConnector connector = Connect();
            // Offset 3 is expected to set the terminal clock to UTC plus three hours. 13 is
            // outside the accepted range, so the clock is expected to fall back to local time.
            Assert.True(connector.SetDeviceTime(3));
            AssertNear(DateTime.UtcNow.AddHours(3), connector._zk.Now);

            Assert.True(connector.SetDeviceTime(13));
            AssertNear(DateTime.Now, connector._zk.Now);
        }

        [Fact]
        public void Users_WrittenAreReadBackWithCardsFingersAndFaces()
        {
            ZKUniversalConnector connector = Connect();
            Assert.True(connector.SetUserInfo(1, "Ana", "123", 0, true, "1001", "", ""));
            Assert.True(connector.SetUserInfo(2, "Rui", "", 14, true, "1002", true, "1", "", ""));
            Assert.True(connector.SetEnrollData(1, 6, 0, "FP-ANA-6", 0));
            Assert.True(connector.SetFace(1, 1, 0, "FACE-ANA", 8));

            DataRow ana = connector.GetUserInfo(1).Rows[0];
            // The first six columns are the id as a string, name, password, privilege, enabled
            // flag and card. The card "1001" reaches the terminal's user through its card buffer.
            Assert.Equal(new object[] { "1", "Ana", "123", 0, true, "1001" }, ana.ItemArray.Take(6));
            DataRow finger = ((DataTable)ana["Fingers"]).Rows[0];
            Assert.Equal(6, finger["FingerIndex"]);
            Assert.Equal("FP-ANA-6", finger["Template"]);
            Assert.Equal("FACE-ANA", ((DataTable)ana["Faces"]).Rows[0]["Template"]);

            DataTable all = connector.GetAllUserInfo();
            Assert.Equal(new[] { "1001", "1002" }, all.Rows.Cast<DataRow>().Select(r => r["RFIDCard"]));
            Assert.Equal(14, all.Rows[1]["Privilege"]);
            Assert.Single(((DataTable)all.Rows[0]["Fingers"]).Rows);
            // With all three flags false, the nested Fingers and Faces tables are still present
            // but empty rather than null.
            DataTable bare = connector.GetAllUserInfo(false, false, false);
            Assert.Equal(2, bare.Rows.Count);
            Assert.Empty(((DataTable)bare.Rows[0]["Fingers"]).Rows);
            Assert.Empty(((DataTable)bare.Rows[0]["Faces"]).Rows);
        }

        [Fact]
        public void UserState_EnableGroupAndCard_TooBigCardRaisesError()
        {
            ZKUniversalConnector connector = Connect();
            connector.SetUserInfo(1, "Ana", "", 0, true, "", "", "");
            Assert.True(connector.EnableUser(1, false));
            Assert.Equal(false, connector.GetUserInfo(1).Rows[0]["Enabled"]);
            Assert.True(connector.SetUserGroup(1, "g", 3));
            Assert.Equal(3, connector._zk.Users["1"].Group);

            List<string> errors = Errors(connector);
            // 4242 must arrive in the terminal's card buffer as the string "4242" with no error.
            // uint.MaxValue is expected to raise exactly one error event instead.
            connector.SetCardNumber(0, 4242);
            string card;
            connector._zk.GetStrCardNumber(out card);
            Assert.Equal("4242", card);
            Assert.Empty(errors);
            connector.SetCardNumber(0, uint.MaxValue);
            Assert.Equal(new[] { "Not possible to set the card number in the device." }, errors);
        }

        [Fact]
        public void Biometrics_FingersFacesAndPalmsAreStoredReadAndDeleted()
        {
            ZKUniversalConnector connector = Connect();
            connector.SetUserInfo(1, "Ana", "", 0, true, "", "", "");
            Assert.True(connector.SetEnrollData(1, 0, 0, "FP-0", 0));
            Assert.True(connector.SetEnrollData(1, 1, 0, "FP-1", 0, new byte[0]));
            Assert.True(connector.SetEnrollData(1, 2, 0, "FP-2", 0, new byte[0], 10));
            Assert.True(connector.SetPalm(1, 1, 3, "PALM-ANA"));

            DataRow fp = connector.GetEnrollDataStr(1, 1, 1).Rows[0];
            // The last value, 4, is the length of "FP-1", taken from the template string.
            Assert.Equal(new object[] { 1, "FP-1", 4 }, fp.ItemArray);
            Assert.True(connector.DeleteEnrollData(1, 0));
            // The first delete removes the "1:0" entry. The second finds nothing, so the terminal
            // fails with ErrorNoData and the connector returns false.
            Assert.False(connector.DeleteEnrollData(1, 0));

            DataRow ana = connector.GetAllUserInfo(true, false, true).Rows[0];
            // Finger 0 was deleted above, so only indexes 1 and 2 remain. The palm row ends with
            // 8, the length of "PALM-ANA".
            Assert.Equal(new object[] { 1, 2 }, ((DataTable)ana["Fingers"]).Rows.Cast<DataRow>().Select(r => r["FingerIndex"]));
            Assert.Equal(new object[] { 3, "PALM-ANA", 8 }, ((DataTable)ana["Palms"]).Rows[0].ItemArray);
        }

        [Fact]
        public void AttendanceLog_ReadAllOrByDates_ClearedAllOrByDates()
        {
            ZKUniversalConnector connector = Connect();
            zkemkeeper.CZKEM terminal = connector._zk;
            connector.SetUserInfo(1, "Ana", "", 0, true, "", "", "");
            connector.SetUserInfo(2, "Rui", "", 0, true, "", "", "");
            // Shifting the clock back ten days gives Ana's record a time ten days old, while Rui's
            // record gets the current time.
            terminal.ClockOffset = TimeSpan.FromDays(-10);
            terminal.Verify("1", 1, 0);
            terminal.ClockOffset = TimeSpan.Zero;
            terminal.Verify("2", 15, 1);

            // With the first argument false the dates are not used, so both records come back even
            // though Ana's is outside today.
            DataTable all = connector.GetGeneralLogData(false, DateTime.Now, DateTime.Now);
            Assert.Equal(new[] { "1", "2" }, all.Rows.Cast<DataRow>().Select(r => r["EnrollNumber"]));
            // A window of one day either side of now excludes Ana's ten-day-old record, so only
            // Rui's record (verify mode 15, state 1) remains.
            DataRow rui = connector.GetGeneralLogData(true, DateTime.Now.AddDays(-1), DateTime.Now.AddDays(1)).Rows.Cast<DataRow>().Single();
            Assert.Equal(new object[] { "2", 15, 1, 0 }, rui.ItemArray.Take(4));
            AssertNear(DateTime.Now, (DateTime)rui["Time"]);
            Assert.Equal(2, connector.GetNewRecords().Rows.Count);

            // The range from 20 to 5 days ago covers only Ana's record, so Rui's survives. The
            // next call with false clears the whole log.
            Assert.True(connector.ClearLog(true, DateTime.Now.AddDays(-20), DateTime.Now.AddDays(-5)));
            Assert.Equal("2", terminal.Log.Single().EnrollNumber);
            Assert.True(connector.ClearLog(false, DateTime.Now, DateTime.Now));
            Assert.Empty(terminal.Log);
        }

        [Fact]
        public void Wipe_ClearsAdministratorsThenAllData()
        {
            ZKUniversalConnector connector = Connect();
            connector.SetUserInfo(1, "Ana", "", 14, true, "", "", "");
            connector._zk.Verify("1", 1, 0);
            // ClearAdministrators sets every privilege to 0 but keeps the users. ClearAllData then
            // empties users, templates, data tables and the log.
            Assert.True(connector.ClearAdministrators());
            Assert.Equal(0, connector.GetAllUserInfo().Rows[0]["Privilege"]);
            Assert.True(connector.ClearAllData());
            Assert.Empty(connector.GetAllUserInfo().Rows);
            Assert.Empty(connector._zk.Log);
        }

        [Fact]
        public void AccessControl_DoorTimeZonesAndTheirUsersAndGroups()
        {
            ZKUniversalConnector connector = Connect();
            zkemkeeper.CZKEM terminal = connector._zk;
            Assert.True(connector.UnlockDoor(5, 1));
            Assert.Equal(5, terminal.DoorUnlockedSeconds);

            DateTime day = DateTime.Today;
            Hashtable week = new Hashtable();
            // Monday gets two periods: 08:00 to 12:00, and 13:00 to 17:30 (17.5 hours written as
            // 1730).
            week[DayOfWeek.Monday] = new DayScheduleBlock { StartTime1 = day.AddHours(8), StopTime1 = day.AddHours(12), StartTime2 = day.AddHours(13), StopTime2 = day.AddHours(17.5) };
            Assert.True(connector.SetTZInfo(2, week));
            string closed = "00000000";
            // Each terminal zone is seven 8-character HHmmHHmm blocks, one per day, with Monday
            // second, so the week starts on Sunday. Zone ID 2 is expected to become terminal zones
            // 4, 5 and 6: the first Monday period, the second, and an all-closed third.
            Assert.Equal(closed + "08001200" + string.Concat(Enumerable.Repeat(closed, 5)), terminal.TimeZones[4]);
            Assert.Equal(closed + "13001730" + string.Concat(Enumerable.Repeat(closed, 5)), terminal.TimeZones[5]);
            Assert.Equal(string.Concat(Enumerable.Repeat(closed, 7)), terminal.TimeZones[6]);

            connector.SetUserInfo(1, "Ana", "", 0, true, "", "", "");
            Assert.True(connector.SetUserTZ(1, new ArrayList { 2 }));
            // The user gets the three terminal zones made for ID 2, joined with colons. The group
            // gets the same three, with 0 for the holiday and verify-style values.
            Assert.Equal("4:5:6", terminal.Users["1"].TimeZones);
            Assert.True(connector.SetGroupTZ(3, new ArrayList { 2 }));
            Assert.Equal(new[] { 4, 5, 6, 0, 0 }, terminal.GroupTimeZones[3]);
        }

        [Fact]
        public void WorkCodes_SetGetAndDeleteOne_MinusOneDeletesAll()
        {
            ZKUniversalConnector connector = Connect();
            // Successful work-code calls return "ok". A code that is missing reads back as "".
            // Deleting "-1" removes every code.
            Assert.Equal("ok", connector.setWorkCode("7", "Lunch"));
            Assert.Equal("ok", connector.setWorkCode("8", "Tea"));
            Assert.Equal("Lunch", connector.getWorkCode("7"));
            Assert.Equal("ok", connector.deleteWorkCode("7"));
            Assert.Equal("", connector.getWorkCode("7"));
            Assert.Equal("Tea", connector.getWorkCode("8"));
            Assert.Equal("ok", connector.deleteWorkCode("-1"));
            Assert.Equal("", connector.getWorkCode("8"));
        }

        [Fact]
        public void TerminalOutput_SoundsAndLcd()
        {
            ZKUniversalConnector connector = Connect();
            zkemkeeper.CZKEM terminal = connector._zk;
            Assert.True(connector.Beep(200));
            Assert.True(connector.PlaySound(3));
            Assert.Equal(new[] { "beep 200", "voice 3" }, terminal.Sounds);
            Assert.True(connector.WriteToLCD(1, 2, "Hello"));
            // The terminal pads the text with one space per column, so column 2 gives two leading
            // spaces.
            Assert.Equal("  Hello", terminal.Lcd[1]);
            Assert.True(connector.ClearLCD());
            Assert.Empty(terminal.Lcd);
        }

        [Fact]
        public void RealTimeEvents_PersonAtTheTerminalReachesTheCaller()
        {
            ZKUniversalConnector connector = Connect();
            zkemkeeper.CZKEM terminal = connector._zk;
            connector.SetUserInfo(1, "Ana", "", 0, true, "", "", "");
            List<DeviceConnVerifyEventArgs> verified = new List<DeviceConnVerifyEventArgs>();
            List<DeviceConnNotVerifyEventArgs> refused = new List<DeviceConnNotVerifyEventArgs>();
            List<int> scores = new List<int>();
            List<uint> cards = new List<uint>();
            connector.UserVerify += (s, e) => verified.Add(e);
            connector.UserNotVerify += (s, e) => refused.Add(e);
            connector.FingerOnDevice += (s, e) => scores.Add(e.Score);
            connector.RFIDCardVerify += (s, e) => cards.Add(e.CardNumber);

            terminal.Verify("1", 1, 2);
            // "99" is not a user, so the terminal raises OnVerify with -1 and writes no log
            // record. This must give one UserNotVerify and no extra UserVerify.
            terminal.Verify("99", 1, 0);
            terminal.PlaceFinger(80);
            terminal.ShowCard(1234);
            // 3000000000 does not fit in an int, so the terminal receives -1294967296. The
            // connector is expected to report the same bits as the unsigned 3000000000.
            terminal.ShowCard(unchecked((int)3000000000u));

            DeviceConnVerifyEventArgs ana = verified.Single();
            Assert.Equal(new[] { 1, 1, 2 }, new[] { ana.EnrollNumber, ana.VerifyMethod, ana.AttState });
            AssertNear(DateTime.Now, ana.TimeOccurred);
            Assert.Single(refused);
            Assert.Equal(new[] { 80 }, scores);
            Assert.Equal(new uint[] { 1234, 3000000000u }, cards);
        }

        [Fact]
        public void NotSupported_RaisesReadableError_AndReturnsItsFixedAnswer()
        {
            ZKUniversalConnector connector = Connect();
            List<string> errors = Errors(connector);
            Assert.False(connector.ConnectCOM());
            Assert.False(connector.InitSDK());
            Assert.False(connector.ReadCard());
            Assert.Equal("", connector.ReadTag());
            Assert.False(connector.WriteTag("1"));
            Assert.True(connector.SetCompleteUserInfo(1, "Ana", 0, true, 0, 1u, 0, new byte[0], 0, new byte[0]));
            Assert.True(connector.SetUserAuthorize("1", "1", 1));
            // All seven calls each raise one "not supported" error. SetCompleteUserInfo and
            // SetUserAuthorize still return true while the other calls return false or "".
            Assert.Equal(7, errors.Count);
            Assert.All(errors, e => Assert.Equal("Operation not supported by this device.", e));
        }
        #endregion

        #region Edge cases
        [Fact]
        public void GetUserInfo_IdLongerThanPin2WidthIsNull_UnknownUserIsEmpty()
        {
            ZKUniversalConnector connector = Connect();
            // With a width of 3, id 1000 (four digits) is expected to give null without a lookup.
            // Id 999 fits but is unknown, so it gives an empty table.
            connector._zk.SysOptions["~PIN2Width"] = "3";
            Assert.Null(connector.GetUserInfo(1000));
            Assert.Empty(connector.GetUserInfo(999).Rows);
        }

        [Fact]
        public void GetGeneralLogData_EmptyLogIsEmptyTableLoggedAsNoData()
        {
            ZKUniversalConnector connector = Connect();
            DataTable log = null;
            // The empty log makes ReadGeneralLogData fail with ErrorNoData. The connector is
            // expected to log a no-data message and return an empty table while staying connected.
            string output = Log(() => log = connector.GetGeneralLogData(false, DateTime.Now, DateTime.Now));
            Assert.Empty(log.Rows);
            Assert.Contains("No data from terminal returns!", output);
            Assert.True(connector.CheckConnection());
        }

        [Fact]
        public void CallsAfterDisconnect_Fail()
        {
            ZKUniversalConnector connector = Connect();
            // Once disconnected, every terminal call fails its connection check. The empty Users
            // dictionary shows SetUserInfo wrote nothing.
            connector.Disconnect();
            Assert.False(connector.SetUserInfo(1, "Ana", "", 0, true, "", "", ""));
            Assert.False(connector.Beep(100));
            Assert.Equal("", connector.FirmwareVersion());
            Assert.Equal("", connector.setWorkCode("1", "Lunch"));
            Assert.Empty(connector._zk.Users);
        }
        #endregion
    }
}
