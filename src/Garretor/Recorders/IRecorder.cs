namespace Garretor.Recorders
{
    /// <summary>
    /// 访问记录器
    /// </summary>
    public interface IRecorder
    {
        /// <summary>
        /// Called once per recorded access with the finished text.
        /// </summary>
        void Record(string message);
    }
}
