/*
 * Contract for a stoppable background worker: start, stop, loop body.
 */
namespace IxbeNo.DE.Thrd
{
    public interface IThrdBase
    {
        void Start();

        void Stop();

        void WorkThrd();
    }

}
