/*
 * Common shape of an accessor over a config type. Derived classes fill Config, the signal and data
 * accessors and OpendSucceed through the protected setters, then call Init. Dispose is virtual and
 * empty here.
 */
using Garretor.Comms.CCLink;
using System;

namespace Garretor.Comms.Accessors
{
    public abstract class CCLinkAccessorBase<TConfig> : IDisposable
    {
        public TConfig Config { get; protected set; }

        public ISignalAccessor<CCLinkAddress> SignalAccessor { get; protected set; }

        public IDataAccessor<CCLinkAddress, short> DataAccessor { get; protected set; }

        /// <summary>
        /// 通道是否打开成功
        /// </summary>
        public bool OpendSucceed { get; protected set; }

        /// <summary>
        /// 信号和数据访问器设置好之后调用
        /// </summary>
        protected virtual void Init()
        {
        }

        public virtual void Dispose()
        {
        }
    }
}
