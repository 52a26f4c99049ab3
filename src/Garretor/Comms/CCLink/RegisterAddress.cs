/*
 * Mutable word address plus a bit position in that word; the bit defaults to 0.
 */
namespace Garretor.Comms.CCLink;

/// <summary>
/// 寄存器地址及其中的位
/// </summary>
internal class RegisterAddress
{
    public RegisterAddress()
    {
    }

    public RegisterAddress(int address)
    {
        Address = address;
    }

    public int Address { get; set; }

    public int BitLocation { get; set; }
}
