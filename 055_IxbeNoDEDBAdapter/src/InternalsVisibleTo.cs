// The exchange's command classes (070) override DBCmd's internal OpenConn and CloseConn.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IxbeNo.DE.Exchange.DBAdapter")]
