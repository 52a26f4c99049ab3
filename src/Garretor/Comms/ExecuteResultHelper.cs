/*
 * Maps a raw driver return code to an ExecuteResult. Zero gives Succeed; any other code is logged
 * and gives Failed, so -1 yields Failed. The value is passed through either way.
 */
using Microsoft.Extensions.Logging;

namespace Garretor.Comms
{
    internal static class ExecuteResultHelper
    {
        /// <summary>
        /// 驱动返回0为成功,否则记录失败代码并返回失败
        /// </summary>
        public static ExecuteResult<T> HandleResult<T>(int result, ILogger logger, T value)
        {
            if (result != 0)
            {
                logger.LogError($"CCLink访问失败,失败代码:{result}");
                return new ExecuteResult<T>(ExecuteCode.Failed, value);
            }

            return new ExecuteResult<T>(ExecuteCode.Succeed, value);
        }
    }
}
