/*
 * Bit-level access contract covering single and multiple bool reads and writes, forced writes and
 * block resets, each with a Task twin. ifWriteAccessRecord defaults to true throughout.
 */
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    public interface ISignalAccessor<TAddress>
    {
        ExecuteResult<bool> ReadBool(TAddress address, bool ifWriteAccessRecord = true);

        Task<ExecuteResult<bool>> ReadBoolAsync(TAddress address, bool ifWriteAccessRecord = true);

        ExecuteResult WriteBool(TAddress address, bool value, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteBoolAsync(TAddress address, bool value, bool ifWriteAccessRecord = true);

        ExecuteResult<bool[]> ReadBools(TAddress address, int count, bool ifWriteAccessRecord = true);

        Task<ExecuteResult<bool[]>> ReadBoolsAsync(TAddress address, int count, bool ifWriteAccessRecord = true);

        /// <summary>
        /// For the CCLink accessor the tests show three behaviours. A plain block write leaves
        /// nearby bits unchanged. It fails without writing when a covering word cannot be read. In
        /// W it throws for 10 values, where a 16-value forced write succeeds.
        /// </summary>
        ExecuteResult WriteBools(TAddress address, bool[] values, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteBoolsAsync(TAddress address, bool[] values, bool ifWriteAccessRecord = true);

        ExecuteResult WriteBoolForce(TAddress address, bool value, bool ifWriteAccessRecord = true);

        ExecuteResult WriteBoolsForce(TAddress address, bool[] values, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteBoolForceAsync(TAddress address, bool value, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> WriteBoolsForceAsync(TAddress address, bool[] values, bool ifWriteAccessRecord = true);

        ExecuteResult Reset(TAddress address, int count, bool value, bool ifWriteAccessRecord = true);

        Task<ExecuteResult> ResetAsync(TAddress address, int count, bool value, bool ifWriteAccessRecord = true);
    }
}
