/*
 * Opens a CCLink channel through Accessor with a default config, ASCII text and a console
 * recorder. It then round-trips a D word, a D string and three M signals, and prints the board LED
 * words. The using declaration disposes the accessor when the program ends.
 */
using Garretor.Comms.Accessors;
using Garretor.Comms.CCLink;
using Garretor.Recorders;
using Microsoft.Extensions.Logging.Abstractions;
using System;
using System.Text;

// 用默认配置打开CCLink板卡通道,读写一个字、一个字符串和几个M区信号,读板卡LED
using var accessor = new Accessor(new CCLinkConfig(), Encoding.ASCII, new ConsoleRecorder(), NullLogger<Accessor>.Instance);
Console.WriteLine($"打开通道:{accessor.OpendSucceed}");

accessor.DataAccessor.Write(new CCLinkAddress(AreaType.D, 100), 1234);
Console.WriteLine($"D100 = {accessor.DataAccessor.Read(new CCLinkAddress(AreaType.D, 100)).Result}");

// The count is in words: "CC-Link" is 7 ASCII bytes, padded with spaces to 5 words, which is 10
// characters.
accessor.DataAccessor.WriteString(new CCLinkAddress(AreaType.D, 200), "CC-Link", 5);
Console.WriteLine($"D200 = \"{accessor.DataAccessor.ReadString(new CCLinkAddress(AreaType.D, 200), 5).Result}\"");

accessor.SignalAccessor.WriteBools(new CCLinkAddress(AreaType.M, 10), new[] { true, false, true });
Console.WriteLine($"M10..M12 = {string.Join(",", accessor.SignalAccessor.ReadBools(new CCLinkAddress(AreaType.M, 10), 3).Result)}");

Console.WriteLine($"LED = {string.Join(",", accessor.MdBdLedRead().Result)}");

/// <summary>
/// 把访问记录写到控制台
/// </summary>
class ConsoleRecorder : IRecorder
{
    public void Record(string message) => Console.WriteLine($"记录:{message}");
}
