/*
 * Subscribes to UserVerify before connecting, then stops early if ConnectEthernet returns false.
 * Otherwise it writes each user and a template, lists the users with their nested Fingers tables,
 * prints the general log and disconnects. Disconnect runs only on the connected path.
 */
using System;
using System.Data;

namespace ZKUniversalConnector.Example
{
    /// <summary>
    /// A caller of ZKUniversalConnector: writes two users to a terminal, reads them back, hears one verify and reads the log.
    /// </summary>
    class Program
    {
        static void Main()
        {
            ZKUniversalConnector terminal = new ZKUniversalConnector("1", "Lobby", "Main door", 0, "127.0.0.1", 4370, true, 1, true, true, false, "SN1", false, false, false, false, 0);
            // Only the event args are read, so the same handler works for any connector raising
            // UserVerify.
            terminal.UserVerify += (sender, e) => Console.WriteLine("UserVerify: user {0}, verify method {1}, state {2}, at {3}", e.EnrollNumber, e.VerifyMethod, e.AttState, e.TimeOccurred);

            if (!terminal.ConnectEthernet())
            {
                Console.WriteLine("Not connected");
                return;
            }
            terminal.SetUserInfo(1, "Ana", "", 0, true, "1001", "", "");
            terminal.SetEnrollData(1, 6, 0, "TVNTUzIxAAAD-ana", 0);
            terminal.SetUserInfo(2, "Rui", "", 0, true, "1002", "", "");
            terminal.SetEnrollData(2, 1, 0, "TVNTUzIxAAAD-rui", 0);

            foreach (DataRow user in terminal.GetAllUserInfo().Rows)
            {
                // Each user row carries its fingerprints as a DataTable in the Fingers column, so
                // the cast recovers it and Rows.Count is the number of templates.
                DataTable fingers = (DataTable)user["Fingers"];
                Console.WriteLine("User {0} {1}, card {2}, {3} fingerprint(s)", user["EnrollNumber"], user["Name"], user["RFIDCard"], fingers.Rows.Count);
            }

            //the person at the stand-in terminal
            terminal._zk.Verify("1", 1, 0);

            foreach (DataRow record in terminal.GetGeneralLogData(false, DateTime.Now, DateTime.Now).Rows)
            {
                Console.WriteLine("Log: user {0} at {1}", record["EnrollNumber"], record["Time"]);
            }
            terminal.Disconnect();
        }
    }
}
