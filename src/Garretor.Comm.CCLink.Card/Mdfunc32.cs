/*
 * P/Invoke declarations for the MDFUNC32 board driver. MdOpen fills path by reference, and every
 * other call takes that path first. The Ex calls address a device by network number, station
 * number, device type and device number. MdReceiveEx and MdSendEx also take size and data by
 * reference, so a caller can pass the first element of a short array as the buffer.
 */
using System.Runtime.InteropServices;

namespace Garretor.Comms.CCLink;

/// <summary>
/// CCLink板卡驱动MDFUNC32的函数声明,返回0为成功
/// </summary>
internal static class Mdfunc32
{
    [DllImport("MDFUNC32", EntryPoint = "mdOpen")]
    public static extern int MdOpen(short chan, short mode, ref int path);

    [DllImport("MDFUNC32", EntryPoint = "mdClose")]
    public static extern int MdClose(int path);

    [DllImport("MDFUNC32", EntryPoint = "mdBdLedRead")]
    public static extern int MdBdLedRead(int path, ref short data);

    [DllImport("MDFUNC32", EntryPoint = "mdReceiveEx")]
    public static extern int MdReceiveEx(int path, int netNo, int stNo, int devType, int devNo, ref int size, ref short data);

    [DllImport("MDFUNC32", EntryPoint = "mdSendEx")]
    public static extern int MdSendEx(int path, int netNo, int stNo, int devType, int devNo, ref int size, ref short data);

    [DllImport("MDFUNC32", EntryPoint = "mdDevSetEx")]
    public static extern int MdDevSetEx(int path, int netNo, int stNo, int devType, int devNo);

    [DllImport("MDFUNC32", EntryPoint = "mdDevRstEx")]
    public static extern int MdDevRstEx(int path, int netNo, int stNo, int devType, int devNo);
}
