/*
 * Base for a per-element-type accessor that turns a driver result into an ExecuteResult. Derived
 * classes pass a TResult to HandleReadResult or HandleWriteResult. Both forward to HandleResult,
 * which logs any error, can record the access through the recorder, and maps IsError to Failed or
 * Succeed. A read result keeps its value even when the code is Failed.
 */
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;

namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// 按数据类型分类的访问器
    /// </summary>
    public abstract class ClassificationAccessor<T, TConfig, TResult> where TResult : ICCLinkResult
    {
        private readonly IRecorder _recorder;
        private readonly ILogger _logger;

        protected ClassificationAccessor(TConfig config, IRecorder recorder, ILogger logger)
        {
            Config = config;
            _recorder = recorder;
            _logger = logger;
        }

        public TConfig Config { get; }

        /// <summary>
        /// 打开通道所得的路径
        /// </summary>
        internal int Path { get; set; }

        protected ExecuteResult<TValue> HandleReadResult<TValue>(TResult result, CCLinkAddress address, TValue value, bool ifWriteAccessRecord)
        {
            return new ExecuteResult<TValue>(HandleResult(result, "读取", address, value, ifWriteAccessRecord), value);
        }

        protected ExecuteResult HandleWriteResult<TValue>(TResult result, CCLinkAddress address, TValue value, bool ifWriteAccessRecord)
        {
            return new ExecuteResult(HandleResult(result, "写入", address, value, ifWriteAccessRecord));
        }

        private ExecuteCode HandleResult(TResult result, string action, CCLinkAddress address, object value, bool ifWriteAccessRecord)
        {
            if (result.IsError())
            {
                // This runs on every error, whether or not ifWriteAccessRecord is set; the record
                // below is separate.
                _logger.LogError(result.Exception, $"{action}{address.Area}{address.Address}失败");
            }

            if (ifWriteAccessRecord)
            {
                //数组记录为以逗号分隔的各个值
                var text = value is IEnumerable values ? string.Join(",", values.Cast<object>()) : value.ToString();
                // Example: a failed two-word read at D1023 records "读取D1023,值:0,0,失败,失败代码:"
                // followed by ErrCode.
                var state = result.IsError() ? $"失败,失败代码:{result.ErrCode}" : "成功";
                // With a null recorder nothing is recorded, but the code is still returned.
                _recorder?.Record($"{action}{address.Area}{address.Address},值:{text},{state}");
            }

            return result.IsError() ? ExecuteCode.Failed : ExecuteCode.Succeed;
        }

        public abstract ExecuteResult Reset(CCLinkAddress address, int count, T value, bool ifWriteAccessRecord = true);

        public abstract Task<ExecuteResult> ResetAsync(CCLinkAddress address, int count, T value, bool ifWriteAccessRecord = true);
    }
}
