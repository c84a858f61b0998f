// The exchange's command classes (MYSQLDBCmd, MSSQLDBCmd) derive from the DBAdapter's DBCmd (055).
global using DBCmd = IxbeNo.DE.DBAdapter.DBCmd;
