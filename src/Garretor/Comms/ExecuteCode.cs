namespace Garretor.Comms
{
    /// <summary>
    /// 执行结果代码
    /// </summary>
    public enum ExecuteCode
    {
        /// <summary>
        /// Succeed is 0, so default(ExecuteCode) reads as success.
        /// </summary>
        Succeed,
        Failed
    }
}
