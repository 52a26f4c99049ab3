/*
 * Null guard in namespace System, so any file importing System can call it; throws
 * ArgumentNullException with the given name.
 */
namespace System
{
    internal static class Check
    {
        /// <summary>
        /// 参数为null时抛出异常
        /// </summary>
        public static void NotNull(object value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }
}
