/*
 * Holds a Date string and two integer ids, FOrgId and FDeptId, as plain settable properties.
 */
namespace IxbeNo.DE.SCM.App.Core
{
	public class TaskArg
	{
		public string Date
		{
			get;
			set;
		}

		public int FOrgId
		{
			get;
			set;
		}

		public int FDeptId
		{
			get;
			set;
		}
	}
}
