namespace IxbeNo.DE.DataOper
{
    /// <summary>
    /// Reply envelope for remote callers of the update BLL, shaped like the patch platform's own
    /// replies: {result} / {result, data} / {result, message}.
    /// </summary>
    public class Result<T>
    {
        public T result;

        public Result(T result)
        {
            this.result = result;
        }
    }

    public class Result<T1, T2>
    {
        public T1 result;
        public T2 data;

        public Result(T1 result, T2 data)
        {
            this.result = result;
            this.data = data;
        }
    }

    public class ErrorResult<T1, T2>
    {
        public T1 result;
        public T2 message;

        public ErrorResult(T1 result, T2 message)
        {
            this.result = result;
            this.message = message;
        }
    }

    /// <summary>
    /// Content of a reply: one value, e.g. the patch number a shop is to run.
    /// </summary>
    public class CResult<T>
    {
        public T content;

        public CResult(T content)
        {
            this.content = content;
        }
    }
}
