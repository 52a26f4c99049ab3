/*
 * Reads and writes single bits and bit runs over the shared channel. In the M and SM areas, a bit
 * address maps to the word containing it plus a bit position from address % 16; reads fetch whole
 * words and pick out the bits. A single M or SM bit is written with device set or reset. Batches
 * in those areas are read-modify-write over the covering words, holding Accessor.Mdfunc32Lock
 * throughout. In other areas a single bit is written as a whole word of 0 or 1, and a W-area batch
 * must be a multiple of 16 bits.
 */
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    internal class SignalAccessor : ClassificationAccessor<bool, CCLinkConfig, CCLinkResult>, ISignalAccessor<CCLinkAddress>
    {
        public SignalAccessor(CCLinkConfig config, IRecorder recorder, ILogger<SignalAccessor> logger) : base(config, recorder, logger)
        {
        }

        /// <summary>
        /// 通过地址筛选为主数据的对应位是不是1
        /// </summary>
        /// <param name="address"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        protected static bool GetBoolByAddress(int address, Int16 value)
        {
            //使用对16取模的方式来获取一个16位数据的第几位
            return Convert.ToBoolean(value & (1 << (address % 16)));
        }

        /// <summary>
        /// 获取bool类型寄存器地址
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        private static RegisterAddress GetRegisterAddress(CCLinkAddress address)
        {
            // For example, M35 becomes word address 32 with BitLocation 3. Other areas pass the
            // address to RegisterAddress's constructor unchanged.
            RegisterAddress addr;
            if (address.Area == AreaType.M || address.Area == AreaType.SM)
            {
                //M区实际上地址并不是1:1关系,所以需要转换
                addr = new RegisterAddress { BitLocation = address.Address % 16 };
                addr.Address = address.Address - addr.BitLocation;
            }
            else
            {
                addr = new RegisterAddress(address.Address);
            }

            return addr;
        }

        #region Bool

        public ExecuteResult<bool> ReadBool(CCLinkAddress address, bool ifWriteAccessRecord = true)
        {
            short data = 0;
            int size = 2;
            int result;
            var addr = GetRegisterAddress(address);
            lock (Accessor.Mdfunc32Lock)
            {
                // Unlike DataAccessor, the device code here comes from the address's area.
                var areaCode = AreaCode.ToAreaCode(address.Area);
                result = Mdfunc32.MdReceiveEx(Path, Config.NetNo, Config.StNo, areaCode, addr.Address, ref size, ref data);
            }
            // On failure no bit is extracted, and false is returned with the failing code.
            if (result != 0)
            {
                return HandleReadResult(new CCLinkResult(result), address, false, ifWriteAccessRecord);
            }

            var val = GetBoolByAddress(addr.BitLocation, data);
            return HandleReadResult(new CCLinkResult(result), address, val, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult<bool>> ReadBoolAsync(CCLinkAddress address, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => ReadBool(address, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        public ExecuteResult WriteBool(CCLinkAddress address, bool value, bool ifWriteAccessRecord = true)
        {
            int result;
            lock (Accessor.Mdfunc32Lock)
            {
                // M and SM bits are set or reset at the bit address itself, with no read. Other
                // areas overwrite the whole word at the address with 0 or 1.
                if (address.Area == AreaType.M || address.Area == AreaType.SM)
                {
                    result = value ? Mdfunc32.MdDevSetEx(Path, Config.NetNo, Config.StNo, address.Area.ToAreaCode(), address.Address) : Mdfunc32.MdDevRstEx(Path, Config.NetNo, Config.StNo, address.Area.ToAreaCode(), address.Address);
                }
                else
                {
                    int size = 2;
                    short bit = (short)(value ? 1 : 0);
                    result = Mdfunc32.MdSendEx(Path, Config.NetNo, Config.StNo, address.Area.ToAreaCode(), address.Address, ref size, ref bit);
                }
            }

            return HandleWriteResult(new CCLinkResult(result), address, value, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult> WriteBoolAsync(CCLinkAddress address, bool value, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => WriteBool(address, value, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        #endregion Bool

        #region 实现父类抽象方法

        public override ExecuteResult Reset(CCLinkAddress address, int count, bool value, bool ifWriteAccessRecord = true)
        {
            // The array is handed to WriteBools, so in the W area count must be a multiple of 16
            // or an exception is thrown.
            bool[] bools = new bool[count];

            for (int z = 0; z < bools.Length; z++)
            {
                bools[z] = value;
            }

            // 然后批量写入
            return WriteBools(address, bools, ifWriteAccessRecord);
        }

        public override async Task<ExecuteResult> ResetAsync(CCLinkAddress address, int count, bool value, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => Reset(address, count, value, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        #endregion 实现父类抽象方法

        #region 实现接口方法

        public ExecuteResult<bool[]> ReadBools(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            // This is the number of words needed for count bits.
            int size = (int)Math.Ceiling(count / 16f);
            RegisterAddress reg = GetRegisterAddress(address);
            if (address.Area == AreaType.M || address.Area == AreaType.SM)
            {
                //无论是否整除size都额外加1个
                size++;
            }
            short[] data;
            var sizeBuff = size * 2;
            int result;
            lock (Accessor.Mdfunc32Lock)
            {
                data = new short[size];
                var areaCode = AreaCode.ToAreaCode(address.Area);
                result = Mdfunc32.MdReceiveEx(Path, Config.NetNo, Config.StNo, areaCode, reg.Address, ref sizeBuff, ref data[0]);
            }

            // Bits are unpacked from the words, shifted past BitLocation and cut to count. This is
            // computed even on failure, and HandleReadResult still receives the failing code.
            var bools = data.ToBools().Skip(reg.BitLocation).Take(count).ToArray();
            return HandleReadResult(new CCLinkResult(result), address, bools, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult<bool[]>> ReadBoolsAsync(CCLinkAddress address, int count, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => ReadBools(address, count, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        public ExecuteResult WriteBools(CCLinkAddress address, bool[] values, bool ifWriteAccessRecord = true)
        {
            // W batches are written as whole words with no read first, so a partial word would
            // have no source for its other bits. The exception is thrown before any I/O.
            if (address.Area == AreaType.W && values.Length % 16 != 0)
            {
                throw new Exception("W区批量写入布尔值时,布尔值的数量必须为16的整数倍");
            }
            int size = (int)Math.Ceiling(values.Length / 16F);
            short[] data;
            int result;
            RegisterAddress reg = GetRegisterAddress(address);

            lock (Accessor.Mdfunc32Lock)
            {
                if (address.Area == AreaType.M || address.Area == AreaType.SM)
                {
                    //M、SM类型
                    //size值无论是否整除都要额外加1
                    size++;
                    data = new short[size];
                    // This read re-enters Mdfunc32Lock, which is allowed because C# locks are
                    // reentrant. Holding the lock across both the read and the write keeps other
                    // calls from changing the words in between. For example, M35 with 20 values
                    // reads 3 words (48 bits) from M32 and overlays bits 3 to 22. The read is also
                    // recorded when ifWriteAccessRecord is set.
                    ExecuteResult<bool[]> read = ReadBools(new CCLinkAddress(address.Area, reg.Address), size * 16, ifWriteAccessRecord);
                    if (read.Code == ExecuteCode.Succeed)
                    {
                        Array.Copy(values, 0, read.Result, reg.BitLocation, values.Length);
                        data = read.Result.ToShorts();
                    }
                    else
                    {
                        //读取失败时不写入,免得把相邻的位清零
                        return new ExecuteResult(read.Code);
                    }
                }
                else
                {
                    //W类型
                    data = values.ToShorts();
                }

                var size2 = size * 2;
                var areaCode = AreaCode.ToAreaCode(address.Area);
                result = Mdfunc32.MdSendEx(Path, Config.NetNo, Config.StNo, areaCode, reg.Address, ref size2, ref data[0]);
            }

            // The caller's values are recorded, not the merged words.
            return HandleWriteResult(new CCLinkResult(result), address, values, ifWriteAccessRecord);
        }

        public async Task<ExecuteResult> WriteBoolsAsync(CCLinkAddress address, bool[] values, bool ifWriteAccessRecord = true)
        {
            return await Task.Run(() => WriteBools(address, values, ifWriteAccessRecord)).ConfigureAwait(false);
        }

        /// <summary>
        /// The force variants only delegate to the ordinary writes.
        /// </summary>
        ExecuteResult ISignalAccessor<CCLinkAddress>.WriteBoolForce(CCLinkAddress address, bool value, bool ifWriteAccessRecord)
        {
            return WriteBool(address, value, ifWriteAccessRecord);
        }

        ExecuteResult ISignalAccessor<CCLinkAddress>.WriteBoolsForce(CCLinkAddress address, bool[] values, bool ifWriteAccessRecord)
        {
            return WriteBools(address, values, ifWriteAccessRecord);
        }

        Task<ExecuteResult> ISignalAccessor<CCLinkAddress>.WriteBoolForceAsync(CCLinkAddress address, bool value, bool ifWriteAccessRecord)
        {
            return WriteBoolAsync(address, value, ifWriteAccessRecord);
        }

        Task<ExecuteResult> ISignalAccessor<CCLinkAddress>.WriteBoolsForceAsync(CCLinkAddress address, bool[] values, bool ifWriteAccessRecord)
        {
            return WriteBoolsAsync(address, values, ifWriteAccessRecord);
        }

        #endregion 实现接口方法
    }
}
