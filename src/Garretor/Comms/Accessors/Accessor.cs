/*
 * Opens a CCLink channel through Mdfunc32 using the config's path and mode, and creates a signal
 * accessor and a data accessor that share the channel handle it returns. Every Mdfunc32 call in
 * these accessors is made while holding the static Mdfunc32Lock, so calls from different instances
 * or threads never overlap. A static instance count goes up on each construction and down on each
 * disposal, and the channel is closed only when that count reaches zero.
 */
using Garretor.Comms.CCLink;
using Garretor.Logging;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Text;
using System.Threading.Tasks;
using static System.Check;

namespace Garretor.Comms.Accessors
{
    public class Accessor : CCLinkAccessorBase<CCLinkConfig>
    {
        /// <summary>
        /// Shared by all Accessor instances. The constructor increments it and Dispose(bool)
        /// decrements it once per instance.
        /// </summary>
        private static int _instanceCount = 0;
        private static object _instanceLock = new object();
        /// <summary>
        /// This is protected internal static so that DataAccessor and SignalAccessor lock the same
        /// object around their own Mdfunc32 calls.
        /// </summary>
        protected internal static readonly object Mdfunc32Lock = new object();
        /// <summary>
        /// Channel handle filled in by MdOpen and copied into the Path of both sub-accessors.
        /// </summary>
        private int _path;
        private readonly ILogger _logger;

        public Accessor(CCLinkConfig config, Encoding encoding, IRecorder recorder, ILogger<Accessor> logger)
        {
            NotNull(config, nameof(config));
            NotNull(logger, nameof(logger));

            _logger = logger;
            Config = config;
            var signalAccessor = new SignalAccessor(Config, recorder, LoggerFactory.Instance.CreateLogger<SignalAccessor>());
            var dataAccessor = new DataAccessor(Config, recorder, LoggerFactory.Instance.CreateLogger<DataAccessor>(), encoding);
            SignalAccessor = signalAccessor;
            DataAccessor = dataAccessor;
            // Init runs after both sub-accessors are assigned but before the channel is opened.
            Init();


            int result;
            lock (Mdfunc32Lock)
            {
                result = Mdfunc32.MdOpen(Config.Path, Config.Mode, ref _path);
            }
            // Both accessors receive the handle whatever the result code is.
            signalAccessor.Path = dataAccessor.Path = _path;

            // Result codes 0 and 66 both count as opened. Any other code is logged and leaves
            // OpendSucceed false, and the constructor does not throw.
            if (result == 0 || result == 66)
            {
                OpendSucceed = true;
            }
            else
            {
                OpendSucceed = false;
                _logger.LogError($"CCLink打开失败,失败代码:{result}");
            }

            // The count is incremented even when opening failed, so each constructed instance
            // needs exactly one Dispose to balance it.
            lock (_instanceLock)
            {
                _instanceCount++;
            }
        }

        public ExecuteResult<short[]> MdBdLedRead()
        {
            // The native call fills six shorts through a reference to the first element.
            short[] data = new short[6];
            int result;
            lock (Mdfunc32Lock)
            {
                result = Mdfunc32.MdBdLedRead(_path, ref data[0]);
            }
            return ExecuteResultHelper.HandleResult(result, _logger, data);
        }

        public async Task<ExecuteResult<short[]>> MdBdLedReadAsync()
        {
            return await Task.Run(() => MdBdLedRead()).ConfigureAwait(false);
        }

        #region IDisposable Support

        // 要检测冗余调用
        private bool disposedValue;

        /// <summary>
        /// disposedValue ensures the count is decremented only once per instance. _instanceLock is
        /// taken inside Mdfunc32Lock here, so any other code that takes both locks should use the
        /// same order.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    OpendSucceed = false;
                }
                lock (Mdfunc32Lock)
                {
                    lock (_instanceLock)
                    {
                        _instanceCount--;
                        // 如果是最后一个类实例,那么关闭该通道
                        if (_instanceCount == 0)
                        {
                            Debug.WriteLine($"关闭通道:{_path}");
                            Mdfunc32.MdClose(_path);
                        }
                    }
                }

                disposedValue = true;
            }
        }

        ~Accessor()
        {
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(false);
        }
        /// <summary>
        /// 释放非托管资源
        /// </summary>
        public override void Dispose()
        {
            // The base disposal runs before the count is decremented and the channel may be
            // closed.
            base.Dispose();
            // 请勿更改此代码。将清理代码放入以上 Dispose(bool disposing) 中。
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Support
    }
}
