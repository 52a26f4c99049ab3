/*
 * Maps device area types to short area codes; any type without a matching case falls back to X's
 * code, 0x17.
 */
using Garretor.Comms.Accessors;

namespace Garretor.Comms;

internal static class AreaCode
{
    public static short ToAreaCode(this AreaType areaType)
    {
        switch (areaType)
        {
            case AreaType.X: return 0x17;
            case AreaType.Y: return 0x18;
            case AreaType.M: return 0x16;
            case AreaType.D: return 0xDC;
            case AreaType.R: return 0x0D;
            case AreaType.W: return 0x04;
            case AreaType.B: return 0x19;
            // ZR's code is the only negative one, written as a signed short value.
            case AreaType.ZR: return -32668;
            case AreaType.SB: return 0x05;
            case AreaType.SW: return 0x0E;
            default: return 0x17;
        }
    }
}
