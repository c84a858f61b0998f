/*
 * Reads the "constr" connection string once, on first use of the class, and turns its prefix into
 * a driver-specific command object for DBCmdPool.
 */
using IxbeNo.DE.Utils;
using System;
using System.Configuration;
using System.Data.Common;

namespace IxbeNo.DE.DBAdapter
{
    public class DBAdapter
    {
        public static string constr;
        static DBAdapter()
        {
            constr = ConfigurationManager.ConnectionStrings["constr"].ConnectionString;
        }

        public static string ConStr 
        {
            get 
            {
                string[] AA;
                // Example: "mssql:X" returns "X"; a string without a colon returns empty.
                AA = constr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
                if (AA.Length < 2)
                {
                    return string.Empty;
                }
                return AA[1];
            }
        }

        public static DBCmd GetDBCmd()
        {
            string[] AA;
            AA = constr.Split(new string[] { ":" }, StringSplitOptions.RemoveEmptyEntries);
            // A string with no colon is handed whole to the MySQL command.
            if (AA.Length < 2)
            { 
               return new MYSQLDBCmd(constr);
            }

            // Case-sensitive; an unknown prefix gets the base DBCmd, whose operations return 0
            // without touching a database.
            switch (AA[0])
            {
                case "mysql":
                    return new MYSQLDBCmd(AA[1]);

                case "mssql":
                    return new MSSQLDBCmd(AA[1]);
            }
            return new DBCmd(constr);
        }
    }    
}
