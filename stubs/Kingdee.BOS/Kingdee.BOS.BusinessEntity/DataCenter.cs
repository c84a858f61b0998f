// Stand-in for the host platform: a data centre (an account set) a user signs in to; here a
// database of the host server.
using System;

namespace Kingdee.BOS.BusinessEntity
{
    [Serializable]
    public class DataCenter
    {
        public string Id { get; set; }
        public string Number { get; set; }
        public string DataCenterNumber { get; set; }
        public string Name { get; set; }
        public Context.DataBaseCategory DataBaseCategory { get; set; }
    }
}
