// Stand-in for the host platform: a business service a conversion runs on the bills it made (named
// by a FormBusinessService's PushClassName); the stand-in's conversion runs it once on all of them.
namespace Kingdee.BOS.Core
{
    public abstract class AbstractPushBusinessService
    {
        public Context Context { get; set; }

        /// <summary>Whether the service takes all the conversion's bills in one call.</summary>
        public virtual bool RequestBatchProcess { get { return false; } }

        public virtual void DoActionBatch(PushBusinessServiceArgs e) { }
    }
}
