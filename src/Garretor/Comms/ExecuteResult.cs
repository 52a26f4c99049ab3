/*
 * Outcome types: a code alone for writes, or a code plus a value for reads. The value is kept even
 * when the code is Failed.
 */
namespace Garretor.Comms
{
    public class ExecuteResult
    {
        public ExecuteResult(ExecuteCode code)
        {
            Code = code;
        }

        public ExecuteCode Code { get; }
    }

    public class ExecuteResult<T> : ExecuteResult
    {
        public ExecuteResult(ExecuteCode code, T result) : base(code)
        {
            Result = result;
        }

        public T Result { get; }
    }
}
