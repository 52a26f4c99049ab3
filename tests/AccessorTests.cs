/*
 * xUnit tests that exercise Accessor only through its public members. They cover channel opening
 * and sharing and LED reads. They also cover round-trips of words, arrays, strings and resets, and
 * bit blocks with their neighbours. The access record and log text are checked too. Each test
 * opens its own accessor with Open and disposes it. The close test is the exception: it disposes
 * by hand so it can read afterwards.
 */
using Garretor.Comms;
using Garretor.Comms.Accessors;
using Garretor.Comms.CCLink;
using Garretor.Logging;
using Garretor.Recorders;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using System.Text;
using Xunit;

namespace Garretor.Tests;

/// <summary>
/// 经板卡驱动的替身(stubs/mdfunc32.c)测试各项访问;替身和实例计数都是全局的,所以都放在一个类里顺序执行
/// </summary>
public class AccessorTests
{
    private class ListRecorder : IRecorder
    {
        public List<string> Records { get; } = new();

        public void Record(string message) => Records.Add(message);
    }

    /// <summary>
    /// Serves as both factory and logger: CreateLogger returns this instance for any category, so
    /// every log line lands in Messages as the formatter renders it.
    /// </summary>
    private class ListLogger : ILoggerFactory, ILogger<Accessor>
    {
        public List<string> Messages { get; } = new();

        public ILogger CreateLogger(string categoryName) => this;

        public void AddProvider(ILoggerProvider provider) { }

        public void Dispose() { }

        public IDisposable BeginScope<TState>(TState state) where TState : notnull => null;

        public bool IsEnabled(LogLevel logLevel) => true;

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => Messages.Add(formatter(state, exception));
    }

    /// <summary>
    /// Null arguments fall back to a default config and a null logger; recorder is passed through
    /// as given and may be null.
    /// </summary>
    private static Accessor Open(CCLinkConfig config = null, IRecorder recorder = null, ILogger<Accessor> logger = null)
    {
        return new Accessor(config ?? new CCLinkConfig(), Encoding.ASCII, recorder, logger ?? NullLogger<Accessor>.Instance);
    }

    private static CCLinkAddress Address(AreaType area, int address) => new(area, address);

    [Fact]
    public void OpensTheChannel()
    {
        Assert.Throws<ArgumentNullException>(() => new Accessor(null, Encoding.ASCII, null, NullLogger<Accessor>.Instance));
        // 构造函数抛出异常的实例也会经终结器把实例计数减一:先让它执行,再补一个不释放的实例,免得通道关不上
        GC.Collect();
        GC.WaitForPendingFinalizers();
        GC.SuppressFinalize(Open());

        // The same default config opens twice, since the channel is shared. With Path 0x20 the
        // accessor is expected not to open, and a read on it reports Failed instead of throwing.
        using var first = Open();
        using var second = Open();
        using var other = Open(new CCLinkConfig { Path = 0x20 });
        Assert.True(first.OpendSucceed);
        Assert.True(second.OpendSucceed);
        Assert.False(other.OpendSucceed);
        Assert.Equal(ExecuteCode.Failed, other.DataAccessor.Read(Address(AreaType.D, 0)).Code);
    }

    [Fact]
    public async Task ReadsTheBoardLeds()
    {
        using var accessor = Open();
        accessor.DataAccessor.Write(Address(AreaType.D, 0), 1);
        // Each LED read follows a specific access, and the expected words differ: the first word
        // is 1 here and 3 after the D5000 read. Keep these calls in order.
        Assert.Equal(new short[] { 1, 0, 0, 0, 0, 0 }, accessor.MdBdLedRead().Result);

        accessor.DataAccessor.Read(Address(AreaType.D, 5000));
        var leds = await accessor.MdBdLedReadAsync();
        Assert.Equal(ExecuteCode.Succeed, leds.Code);
        Assert.Equal(3, leds.Result[0]);
    }

    [Fact]
    public async Task WritesAndReadsAWord()
    {
        using var accessor = Open();
        // A negative value checks that the sign survives the round trip.
        Assert.Equal(ExecuteCode.Succeed, (await accessor.DataAccessor.WriteAsync(Address(AreaType.D, 10), -1234)).Code);
        var read = await accessor.DataAccessor.ReadAsync(Address(AreaType.D, 10));
        Assert.Equal(ExecuteCode.Succeed, read.Code);
        Assert.Equal(-1234, read.Result);
    }

    [Fact]
    public void WritesAndReadsWordArrays()
    {
        using var accessor = Open();
        var data = new short[] { 9, 1, 2, 3, 9 };
        // The segment starts at offset 1 with count 3, so only 1, 2 and 3 land in D20..D22. The 9s
        // are skipped and D23 stays 0.
        accessor.DataAccessor.WriteArray(Address(AreaType.D, 20), new ArraySegment<short>(data, 1, 3));
        Assert.Equal(new short[] { 1, 2, 3, 0 }, accessor.DataAccessor.ReadArray(Address(AreaType.D, 20), 4).Result);
    }

    [Fact]
    public async Task WritesAndReadsAString()
    {
        using var accessor = Open();
        await accessor.DataAccessor.WriteStringAsync(Address(AreaType.D, 30), "Garretor", 5);
        // "Garretor" is 8 ASCII bytes padded with spaces to 5 words; the first word holds 'G' in
        // its low byte and 'a' in its high byte.
        Assert.Equal('G' | 'a' << 8, accessor.DataAccessor.Read(Address(AreaType.D, 30)).Result);
        // isTrimEnd false keeps the two padding spaces; the default call below trims them.
        Assert.Equal("Garretor  ", accessor.DataAccessor.ReadString(Address(AreaType.D, 30), 5, false).Result);
        Assert.Equal("Garretor", (await accessor.DataAccessor.ReadStringAsync(Address(AreaType.D, 30), 5)).Result);
        // Assert.Throws matches the exact type, so the overflowing string must raise a plain
        // Exception.
        Assert.Throws<Exception>(() => accessor.DataAccessor.WriteString(Address(AreaType.D, 30), "12345", 2));
    }

    [Fact]
    public async Task ResetsWords()
    {
        using var accessor = Open();
        await accessor.DataAccessor.ResetAsync(Address(AreaType.D, 40), 3, 7);
        // The reset covers exactly 3 words, so D43 must stay 0.
        Assert.Equal(new short[] { 7, 7, 7, 0 }, accessor.DataAccessor.ReadArray(Address(AreaType.D, 40), 4).Result);
    }

    [Theory]
    [InlineData(AreaType.M, 100)]
    [InlineData(AreaType.W, 5)]
    public async Task WritesAndReadsSingleSignals(AreaType area, int address)
    {
        using var accessor = Open();
        var signals = accessor.SignalAccessor;
        Assert.Equal(ExecuteCode.Succeed, signals.WriteBool(Address(area, address), true).Code);
        Assert.True(signals.ReadBool(Address(area, address)).Result);
        // The next address stays false, so a single write sets one bit only, in M and W alike.
        Assert.False(signals.ReadBool(Address(area, address + 1)).Result);

        await signals.WriteBoolForceAsync(Address(area, address), false);
        Assert.False((await signals.ReadBoolAsync(Address(area, address))).Result);
    }

    [Fact]
    public async Task WritesAndReadsSignalBlocks()
    {
        using var accessor = Open();
        var signals = accessor.SignalAccessor;
        // True at every third index: 0, 3, ..., 18.
        var values = Enumerable.Range(0, 20).Select(i => i % 3 == 0).ToArray();
        signals.WriteBool(Address(AreaType.M, 36), true);
        Assert.Equal(ExecuteCode.Succeed, (await signals.WriteBoolsAsync(Address(AreaType.M, 37), values)).Code);
        Assert.Equal(values, signals.ReadBools(Address(AreaType.M, 37), 20).Result);
        for (int i = 0; i < values.Length; i++)
        {
            Assert.Equal(values[i], signals.ReadBool(Address(AreaType.M, 37 + i)).Result);
        }
        // 块前后的信号不变
        Assert.True(signals.ReadBool(Address(AreaType.M, 36)).Result);
        Assert.False(signals.ReadBool(Address(AreaType.M, 57)).Result);
        // 读不到块所在的字时不写入,块后的信号不变
        signals.WriteBool(Address(AreaType.M, 16368), true);
        // The 16 bits span M16352..M16367, so M16368 is the first signal after the block; the
        // write is expected to fail and leave it true.
        Assert.Equal(ExecuteCode.Failed, signals.WriteBools(Address(AreaType.M, 16352), new bool[16]).Code);
        Assert.True(signals.ReadBool(Address(AreaType.M, 16368)).Result);

        // In W a forced write of 16 values succeeds, while the plain write of 10 values below must
        // throw a base Exception.
        signals.WriteBoolsForce(Address(AreaType.W, 8), values.Take(16).ToArray());
        Assert.Equal(values.Take(16), (await signals.ReadBoolsAsync(Address(AreaType.W, 8), 16)).Result);
        Assert.True(signals.ReadBool(Address(AreaType.W, 8)).Result);
        Assert.Throws<Exception>(() => signals.WriteBools(Address(AreaType.W, 8), new bool[10]));
    }

    [Fact]
    public async Task ResetsSignals()
    {
        using var accessor = Open();
        await accessor.SignalAccessor.ResetAsync(Address(AreaType.M, 200), 40, true);
        // Exactly M200..M239 become true, and M240 just past the block stays false.
        Assert.All(accessor.SignalAccessor.ReadBools(Address(AreaType.M, 200), 40).Result, Assert.True);
        Assert.False(accessor.SignalAccessor.ReadBool(Address(AreaType.M, 240)).Result);
    }

    [Fact]
    public void RecordsAccessesAndLogsFailures()
    {
        var recorder = new ListRecorder();
        var logger = new ListLogger();
        // The accessor gets a null logger, so the failure text asserted below is expected through
        // LoggerFactory.Instance. The finally block restores the static factory for later tests.
        LoggerFactory.Instance = logger;
        try
        {
            using var accessor = Open(recorder: recorder);
            accessor.DataAccessor.Write(Address(AreaType.D, 50), 5);
            // With recording off this read leaves no record, so only the write appears.
            accessor.DataAccessor.Read(Address(AreaType.D, 50), false);
            Assert.Equal(new[] { "写入D50,值:5,成功" }, recorder.Records);

            // The failed two-word read still records its zero-filled array joined with commas, and
            // exactly one message is logged.
            Assert.Equal(ExecuteCode.Failed, accessor.DataAccessor.ReadArray(Address(AreaType.D, 1023), 2).Code);
            Assert.StartsWith("读取D1023,值:0,0,失败,失败代码:", recorder.Records[1]);
            Assert.Equal(new[] { "读取D1023失败" }, logger.Messages);
            Assert.Equal(ExecuteCode.Failed, accessor.SignalAccessor.ReadBool(Address(AreaType.M, 16384), false).Code);
        }
        finally
        {
            LoggerFactory.Instance = NullLoggerFactory.Instance;
        }
    }

    [Fact]
    public void ClosesTheChannelWithTheLastAccessor()
    {
        var first = Open();
        var second = Open();
        // Disposing one of two accessors keeps the shared channel usable; only disposing the last
        // one makes reads fail.
        first.Dispose();
        Assert.Equal(ExecuteCode.Succeed, second.DataAccessor.Read(Address(AreaType.D, 0)).Code);

        second.Dispose();
        // A read after Dispose returns Failed instead of throwing.
        Assert.Equal(ExecuteCode.Failed, second.DataAccessor.Read(Address(AreaType.D, 0)).Code);
    }
}
