/*
 * Static settable factory: a replacement is seen by every later reader, so tests restore it.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Garretor.Logging
{
    public static class LoggerFactory
    {
        /// <summary>
        /// 访问器日志的来源,默认不输出日志
        /// </summary>
        public static ILoggerFactory Instance { get; set; } = NullLoggerFactory.Instance;
    }
}
