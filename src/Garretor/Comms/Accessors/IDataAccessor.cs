/*
 * Word-level access contract keyed by an address type: single values, arrays, strings and block
 * resets, each with a Task-returning twin. Every method takes ifWriteAccessRecord, defaulting to
 * true, and the CCLink accessor uses it to decide whether the access is recorded.
 */
using System;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    public interface IDataAccessor<TAddress, T>
    {
        ExecuteResult<T> Read(TAddress address, bool ifWriteAccessRecord = true);

        Task<ExecuteResult<T>> ReadAsync(TAddress address, bool ifWriteAccessRecord = true);

        ExecuteResult Write(TAddress address, T value, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteAsync(TAddress address, T value, bool ifWriteAccessRecord = true);

        ExecuteResult<T[]> ReadArray(TAddress address, int count, bool ifWriteAccessRecord = true);

        Task<ExecuteResult<T[]>> ReadArrayAsync(TAddress address, int count, bool ifWriteAccessRecord = true);

        /// <summary>
        /// Only the segment's Count items, starting at its Offset, are written.
        /// </summary>
        ExecuteResult WriteArray(TAddress address, ArraySegment<T> data, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteArrayAsync(TAddress address, ArraySegment<T> data, bool ifWriteAccessRecord = true);

        /// <summary>
        /// Count is in words: in the tests 5 words read back as 10 ASCII characters, and with
        /// isTrimEnd trailing trimChar is removed.
        /// </summary>
        ExecuteResult<string> ReadString(TAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true);

        Task<ExecuteResult<string>> ReadStringAsync(TAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true);

        /// <summary>
        /// Given a count, the string is padded with paddingChar to that many words; the tests
        /// expect an Exception when it does not fit, as with "12345" in 2 words.
        /// </summary>
        ExecuteResult WriteString(TAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteStringAsync(TAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true);

        ExecuteResult Reset(TAddress address, int count, T value, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> ResetAsync(TAddress address, int count, T value, bool ifWriteAccessRecord = true);
    }
}
