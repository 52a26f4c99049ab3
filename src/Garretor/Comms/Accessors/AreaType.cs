/*
 * Areas an address can name; member order fixes each numeric value.
 */
namespace Garretor.Comms.Accessors
{
    /// <summary>
    /// CCLink区域类型
    /// </summary>
    public enum AreaType
    {
        X, Y, M, D, R, W, B, ZR, SB, SW, SM
    }
}
