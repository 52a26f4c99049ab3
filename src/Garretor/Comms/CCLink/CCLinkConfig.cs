/*
 * Holds four settable CC-Link parameters, with Path defaulting to 0x97, NetNo to 0, StNo to 0xff
 * and Mode to -1.
 */
namespace Garretor.Comms.CCLink;

public class CCLinkConfig
{
    public short Path { get; set; } = 0x97;

    public short NetNo { get; set; } = 0;

    public short StNo { get; set; } = 0xff;

    public short Mode { get; set; } = -1;
}
