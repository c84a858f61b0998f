// HttpManage (IxbeNo.DE.Exchange.HttpOper) posts through this part's internal HttpWebOper.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("IxbeNo.DE.Exchange.HttpOper")]
