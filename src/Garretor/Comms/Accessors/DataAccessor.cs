/*
 * Reads and writes 16-bit words over the shared channel with MdReceiveEx and MdSendEx, and builds
 * string, array and fill operations on top of the word calls. Sizes given to the native calls are
 * byte counts, two per short. Each synchronous call holds Accessor.Mdfunc32Lock only around the
 * native call. Results are then passed to the base class's HandleReadResult or HandleWriteResult
 * together with the recording flag. Each async variant runs its synchronous counterpart on the
 * thread pool.
 */
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    internal class DataAccessor : ClassificationAccessor<short, CCLinkConfig, CCLinkResult>, IDataAccessor<CCLinkAddress, short>

    {
        private readonly Encoding _encoding;

        public DataAccessor(CCLinkConfig config, IRecorder recorder, ILogger<DataAccessor> logger, Encoding encoding = null) : base(config, recorder, logger)
        {
            // When no encoding is given, ASCII is used. The encoding only affects ReadString and
            // WriteString.
            if (encoding == null)
            {
                //默认编码为ASCII
                encoding = Encoding.ASCII;
            }
            _encoding = encoding;
        }

        #region Short

        public ExecuteResult<short> Read(CCLinkAddress address, bool ifWriteAccessRecord = true)
        {
            short data = 0;
            // The size is passed by reference and given in bytes, so a single short is 2.
            int size = 2;
            int result;
            lock (Accessor.Mdfunc32Lock)
            {
                // Every call in this class uses the fixed device code 24. address.Area is never
                // consulted, only address.Address.
                result = Mdfunc32.MdReceiveEx(Path, Config.NetNo, Config.StNo, 24, address.Address, ref size, ref data);
            }

            return HandleReadResult(new CCLinkResult(result), address, data, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult<short>> ReadAsync(CCLinkAddress address, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => Read(address, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        public ExecuteResult Write(CCLinkAddress address, short value, bool ifWriteAccessRecord = true)
        {
            int size = 2;
            int result;
            lock (Accessor.Mdfunc32Lock)
            {
                result = Mdfunc32.MdSendEx(Path, Config.NetNo, Config.StNo, 24, address.Address, ref size, ref value);
            }
            return HandleWriteResult(new CCLinkResult(result), address, value, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult> WriteAsync(CCLinkAddress address, short value, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => Write(address, value, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        #endregion Short

        #region ShortArray

        public ExecuteResult<short[]> ReadArray(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            // count must be at least 1, because data[0] is passed to the native call. For example,
            // count 5 gives a size of 10 bytes.
            short[] data = new short[count];
            int size = count * 2;
            int result;
            lock (Accessor.Mdfunc32Lock)
            {
                result = Mdfunc32.MdReceiveEx(Path, Config.NetNo, Config.StNo, 24, address.Address, ref size, ref data[0]);
            }
            return HandleReadResult(new CCLinkResult(result), address, data, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult<short[]>> ReadArrayAsync(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => ReadArray(address, count, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        public ExecuteResult WriteArray(CCLinkAddress address, ArraySegment<short> data, bool ifWriteAccessRecord = true)
        {
            int size = data.Count * 2;
            int result;
            lock (Accessor.Mdfunc32Lock)
            {
                // The native call writes from the element at data.Offset, so only the segment's
                // window is sent. The segment must therefore be non-empty.
                result = Mdfunc32.MdSendEx(Path, Config.NetNo, Config.StNo, 24, address.Address, ref size, ref data.Array[data.Offset]);
            }

            // A copy of the segment's elements is what gets recorded.
            return HandleWriteResult(new CCLinkResult(result), address, data.ToArray(), ifWriteAccessRecord);
        }

        public async Task<ExecuteResult> WriteArrayAsync(CCLinkAddress address, ArraySegment<short> data, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => WriteArray(address, data, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        #endregion ShortArray

        #region String

        /// <summary>
        /// count is a number of words, not characters. On failure the read's code is returned with
        /// a null string.
        /// </summary>
        public ExecuteResult<string> ReadString(CCLinkAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true)
        {
            var result = ReadArray(address, count, ifWriteAccessRecord);
            if (result.Code == ExecuteCode.Succeed)
            {
                var str = result.Result.GetString(_encoding, isTrimEnd, trimChar);
                return new ExecuteResult<string>(ExecuteCode.Succeed, str);
            }

            return new ExecuteResult<string>(result.Code, null);
        }

        public async Task<ExecuteResult<string>> ReadStringAsync(CCLinkAddress address, int count, bool isTrimEnd = true, char trimChar = ' ', bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => ReadString(address, count, isTrimEnd, trimChar, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        public ExecuteResult WriteString(CCLinkAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true)
        {
            if (count != null)
            {
                // Each word holds two characters' worth of room. For example, count 5 allows at
                // most 10 characters, which are right-padded to exactly 10 with paddingChar. A
                // longer string throws before anything is written. With no count, the string is
                // written at its natural length.
                if (str.Length > count.Value * 2)
                {
                    throw new Exception($"输入字符串长度为:{str.Length},超出了{nameof(count)}所限定的范围");
                }
                str = str.PadRight(count.Value * 2, paddingChar);
            }
            var data = str.GetShorts(_encoding);
            return WriteArray(address, new ArraySegment<short>(data), ifWriteAccessRecord);
        }

        public async Task<ExecuteResult> WriteStringAsync(CCLinkAddress address, string str, int? count = null, char paddingChar = ' ', bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => WriteString(address, str, count, paddingChar, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        #endregion String

        #region 实现父类抽象方法

        /// <summary>
        /// This fills count words with value and sends them in one WriteArray call, so count must
        /// be at least 1.
        /// </summary>
        public override ExecuteResult Reset(CCLinkAddress address, int count, short value, bool ifWriteAccessRecord = true)
        {
            short[] data = new short[count];
            for (int i = 0; i < count; i++)
            {
                data[i] = value;
            }

            return WriteArray(address, new ArraySegment<short>(data), ifWriteAccessRecord);
        }

        public override async Task<ExecuteResult> ResetAsync(CCLinkAddress address, int count, short value, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => Reset(address, count, value, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        #endregion 实现父类抽象方法
    }
}
