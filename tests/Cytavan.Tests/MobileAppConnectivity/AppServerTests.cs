/*
 * Drives AppServer over real loopback sockets the way the phone app would: a UDP broadcast finds
 * the server's TCP port, and a verification packet opens the session. The tests then check the
 * packets each side receives and the server's events. A packet is a 2-byte type, optionally
 * followed by a 4-byte length and that many bytes of UTF-16 JSON; Packet builds them and ReadType
 * and ReadData read them. Server events complete TaskCompletionSource signals, which the tests
 * await with a ten-second limit, and handlers are attached before Start so no event is missed.
 */
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Cytavan.Models.CompanionApps;
using MobileAppConnectivity;
using MobileAppConnectivity.Constants;
using MobileAppConnectivity.Models;

namespace Cytavan.Tests.CompanionApp;

// The server binds UDP port 45267: tests using it share this collection so they never run at once.
[Collection("AppServer")]
public class AppServerTests : IDisposable
{
    static readonly TimeSpan Timeout = TimeSpan.FromSeconds(10);
    /// <summary>
    /// Each test gets its own server, since xUnit creates the class per test. Dispose disconnects
    /// and stops it so the port is free for the next test.
    /// </summary>
    readonly AppServer _server = new();

    public void Dispose()
    {
        _server.DisconnectAll();
        _server.Stop();
    }

    /// <summary>
    /// RunContinuationsAsynchronously keeps the awaiting test from resuming on the server's thread
    /// inside TrySetResult.
    /// </summary>
    static TaskCompletionSource<T> Signal<T>() => new(TaskCreationOptions.RunContinuationsAsynchronously);

    static byte[] Packet(ushort type, object? dto = null)
    {
        // BitConverter writes in machine byte order. A bare flag such as Packet(1000) is just the
        // two type bytes; with a DTO, the length counts JSON bytes, not characters.
        List<byte> packet = [.. BitConverter.GetBytes(type)];
        if (dto != null)
        {
            var json = Encoding.Unicode.GetBytes(JsonSerializer.Serialize(dto));
            packet.AddRange(BitConverter.GetBytes(json.Length));
            packet.AddRange(json);
        }
        return packet.ToArray();
    }

    static ushort ReadType(NetworkStream stream)
    {
        var type = new byte[2];
        // ReadExactly blocks until both bytes arrive and throws if the stream ends first.
        stream.ReadExactly(type);
        return BitConverter.ToUInt16(type);
    }

    // Skips the keep-alives (1000) the server sends while the code waits for confirmation.
    internal static ushort ReadTypeAfterKeepAlives(NetworkStream stream)
    {
        ushort type;
        // Keep-alives are consumed as bare type bytes, with no length read after them.
        while ((type = ReadType(stream)) == 1000) { }
        return type;
    }

    // The length-prefixed UTF-16 JSON that follows a packet's type.
    internal static T ReadData<T>(NetworkStream stream)
    {
        var length = new byte[4];
        stream.ReadExactly(length);
        var json = new byte[BitConverter.ToInt32(length)];
        stream.ReadExactly(json);
        return JsonSerializer.Deserialize<T>(Encoding.Unicode.GetString(json))!;
    }

    // As the phone does: UDP broadcast, 1001 reply with the TCP port, then 1002 with the verification code.
    internal static async Task<TcpClient> ConnectAsync(string deviceGuid)
    {
        using var udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        var hello = Encoding.Unicode.GetBytes(ConnectionConstants.BROADCAST_IDENTIFIER);
        byte[]? reply = null;
        // Resends every 500 ms until a reply comes. The filter lets the timeout escape once i
        // reaches 20, so there are at most 21 tries, about ten and a half seconds.
        for (var i = 0; reply == null; i++)
        {
            await udp.SendAsync(hello, new IPEndPoint(IPAddress.Loopback, 45267));
            try { reply = (await udp.ReceiveAsync(new CancellationTokenSource(500).Token)).Buffer; }
            catch (OperationCanceledException) when (i < 20) { }
        }
        Assert.Equal(1001, BitConverter.ToUInt16(reply));
        // The reply has the same layout as a TCP packet: the type at bytes 0-1, the JSON length at
        // bytes 2-5 and the JSON from byte 6.
        var response = JsonSerializer.Deserialize<BroadcastResponseDto>(Encoding.Unicode.GetString(reply, 6, BitConverter.ToInt32(reply, 2)));
        Assert.Equal(Environment.MachineName, response.ComputerName);
        var tcp = new TcpClient();
        await tcp.ConnectAsync(IPAddress.Loopback, response.ServerPortNumber);
        // 1234 is the code the tests expect the server to report through
        // VerificationMessageReceived.
        tcp.GetStream().Write(Packet(1002, new VerificationMessageDto { VerificationCode = 1234, DeviceGuid = deviceGuid }));
        return tcp;
    }

    [Fact]
    public async Task Confirmed_app_connects_exchanges_data_and_its_disconnect_is_reported()
    {
        var verification = Signal<VerificationMessageDto?>();
        var connected = Signal<bool>();
        var cheatStatus = Signal<CheatStatusDto>();
        var disconnected = Signal<bool>();
        string? trustedDevice = null;
        _server.VerificationMessageReceived += (_, e) => verification.TrySetResult(e);
        _server.AppConnected += (_, _) => connected.TrySetResult(true);
        _server.TrustedDeviceUpdated += (_, e) => trustedDevice = e;
        _server.CheatStatusReceived += (_, e) => cheatStatus.TrySetResult(e);
        _server.AppDisconnected += (_, _) => disconnected.TrySetResult(true);
        Assert.True(_server.Start());

        using var app = await ConnectAsync("phone-1");
        Assert.Equal(1234, (await verification.Task.WaitAsync(Timeout))!.VerificationCode);
        _server.ConfirmConnection(true);
        await connected.Task.WaitAsync(Timeout);
        Assert.True(_server.IsConnected);
        // Confirming makes the server report the app's device guid as trusted.
        Assert.Equal("phone-1", trustedDevice);

        var stream = app.GetStream();
        _server.SendDataToMobileApp(new ClientGamesListDto { ClientGames = [new ClientGameDto { GameId = 7, IsFavourite = true }] });
        // Type 1 carries the game list, and keep-alives may arrive before it.
        Assert.Equal(1, ReadTypeAfterKeepAlives(stream));
        var games = ReadData<ClientGamesListDto>(stream);
        Assert.True(games.ClientGames.Single() is { GameId: 7, IsFavourite: true });

        // a bare flag carries no data, so the cheat status after it is still read whole
        stream.Write([.. Packet(1000), .. Packet(4, new CheatStatusDto { CheatId = 3, Activate = true })]);
        Assert.True(await cheatStatus.Task.WaitAsync(Timeout) is { CheatId: 3, Activate: true });

        app.Close();
        await disconnected.Task.WaitAsync(Timeout);
        Assert.False(_server.IsConnected);
    }

    [Fact]
    public async Task Refused_confirmation_sends_1004_and_closes_the_connection()
    {
        var verification = Signal<bool>();
        _server.VerificationMessageReceived += (_, _) => verification.TrySetResult(true);
        _server.Start();

        using var app = await ConnectAsync("phone-2");
        await verification.Task.WaitAsync(Timeout);
        _server.ConfirmConnection(false);

        var stream = app.GetStream();
        Assert.Equal(1004, ReadTypeAfterKeepAlives(stream));
        // Read returning 0 means the server closed the connection after sending 1004.
        Assert.Equal(0, stream.Read(new byte[1]));
        Assert.False(_server.IsConnected);
    }

    [Fact]
    public async Task Trusted_device_skips_verification_and_a_second_app_gets_1005()
    {
        var asked = false;
        var connected = Signal<bool>();
        _server.VerificationMessageReceived += (_, _) => asked = true;
        _server.AppConnected += (_, _) => connected.TrySetResult(true);
        // Passing a device guid to Start marks it trusted, so connecting with that guid raises
        // AppConnected without a verification event.
        _server.Start("phone-3");

        using var trusted = await ConnectAsync("phone-3");
        await connected.Task.WaitAsync(Timeout);
        Assert.False(asked);

        using var second = await ConnectAsync("phone-4");
        var stream = second.GetStream();
        // A second app is refused at once: 1005 is its very first packet, with no keep-alives
        // before it, and the connection then closes.
        Assert.Equal(1005, ReadType(stream));
        Assert.Equal(0, stream.Read(new byte[1]));
        Assert.False(asked);
    }
}
