/*
 * Builds the empty DataTables that connectors fill with what they read. One user table has
 * Fingers, Faces and Palms columns that each hold a nested DataTable, and further tables hold
 * fingerprint, face and palm templates, log records and flagged templates. Every public builder
 * passes name and type pairs to GenerateTable and gets a new table on each call, so callers never
 * share rows.
 */
using System;
using System.Data;

namespace AccessUtils
{
    /// <summary>
    /// Empty tables in which the connectors hand back what they read from a terminal.
    /// </summary>
    public static class AccessUtils
    {
        #region Tables
        public static DataTable GenerateUserInformationTable()
        {
            // The order of the pairs fixes the column order; Fingers, Faces and Palms are typed
            // DataTable so a user row can hold one nested table from the builders below.
            return GenerateTable(
                "EnrollNumber", typeof(string),
                "Name", typeof(string),
                "Password", typeof(string),
                "Privilege", typeof(int),
                "Enabled", typeof(bool),
                "RFIDCard", typeof(string),
                "Fingers", typeof(DataTable),
                "HasAccess", typeof(bool),
                "Group", typeof(int),
                "Faces", typeof(DataTable),
                "Palms", typeof(DataTable));
        }

        public static DataTable GenerateFingerTable()
        {
            return GenerateTable("FingerIndex", typeof(int), "Template", typeof(string), "Length", typeof(int), "Bytes", typeof(byte[]));
        }

        public static DataTable GenerateFacesTable()
        {
            return GenerateTable("FaceIndex", typeof(int), "Template", typeof(string), "Length", typeof(int), "Bytes", typeof(byte[]));
        }

        public static DataTable GeneratePalmTable()
        {
            // Unlike the finger and face tables, this one has no Bytes column.
            return GenerateTable("PalmIndex", typeof(int), "Template", typeof(string), "Length", typeof(int));
        }

        public static DataTable GenerateGeneralLogTable()
        {
            return GenerateTable(
                "EnrollNumber", typeof(string),
                "VerifyMode", typeof(int),
                "InOutMode", typeof(int),
                "WorkCode", typeof(int),
                "Time", typeof(DateTime),
                "CardNumber", typeof(string),
                "DoorNumber", typeof(int));
        }

        public static DataTable GenerateFingerStrTable()
        {
            return GenerateTable("Flag", typeof(int), "Template", typeof(string), "Length", typeof(int));
        }
        #endregion

        #region Private Functions
        /// <param name="columns">Name and type of each column, in order.</param>
        private static DataTable GenerateTable(params object[] columns)
        {
            DataTable table = new DataTable();
            // Reads two entries per step, name then type: for ("Flag", typeof(int)) it adds an int
            // column named Flag. An odd count throws IndexOutOfRangeException, a misplaced entry
            // throws InvalidCastException, and a repeated name throws DuplicateNameException from
            // Columns.Add.
            for (int i = 0; i < columns.Length; i += 2)
            {
                table.Columns.Add((string)columns[i], (Type)columns[i + 1]);
            }
            return table;
        }
        #endregion
    }
}
