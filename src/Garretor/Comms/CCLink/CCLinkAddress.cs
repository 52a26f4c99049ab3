/*
 * Read-only pair of an area and a number within it, such as D100.
 */
using Garretor.Comms.Accessors;

namespace Garretor.Comms.CCLink;

public class CCLinkAddress
{
    public CCLinkAddress(AreaType area, int address)
    {
        Area = area;
        Address = address;
    }

    public AreaType Area { get; }

    public int Address { get; }
}
