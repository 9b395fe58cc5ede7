using Cytavan.Models.CompanionApps;
using OverlayConnectivity.Constants;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.Json;

namespace OverlayConnectivity
{
    /// <summary>
    /// Talks to an overlay over two one-way named pipes: "server" is read-only and "client" is
    /// write-only. Each packet is a flag byte, an Int32 length, then UTF-16 JSON.
    /// </summary>
    public class OverlayServer
    {
        private readonly object _serverTaskLock = new();
        /// <summary>
        /// Serializes writes to the outgoing pipe so two packets never interleave.
        /// </summary>
        private readonly object _connectedOverlayLock = new();

        private NamedPipeServerStream? _serverStream;
        private NamedPipeServerStream? _clientStream;

        private CancellationTokenSource? _cancellationTokenSource;

        private Task? _serverLoopTask;

        /// <summary>
        /// Checks only the outgoing pipe.
        /// </summary>
        public bool IsConnected => _clientStream != null && _clientStream.IsConnected;

        public event EventHandler? OverlayConnected;
        public event EventHandler? OverlayDisconnected;
        public event EventHandler<CheatValueDto>? CheatValueReceived;
        public event EventHandler<CheatStatusDto>? CheatStatusReceived;
        public event EventHandler<GameStatusDto>? GameStatusReceived;

        /// <summary>
        /// Start the pipe server
        /// </summary>
        /// <returns>true if successful, false if already started</returns>
        public bool Start()
        {
            lock (_serverTaskLock)
            {
                // Already running
                if (_serverLoopTask != null)
                    return false;

                _cancellationTokenSource = new CancellationTokenSource();

                // The loop runs on the thread pool so Start returns at once. Stop ends it through
                // this token source.
                _serverLoopTask = Task.Run(async () => await ServerLoop(_cancellationTokenSource.Token));
            }

            return true;
        }

        /// <summary>
        /// Stops the pipe server
        /// </summary>
        /// <returns>true if successful, false otherwise</returns>
        public bool Stop()
        {
            try
            {
                if (_serverLoopTask != null && _cancellationTokenSource != null)
                {
                    // Cancel server loop, and wait for cmpletion
                    _cancellationTokenSource.Cancel();
                    // Blocks until ServerLoop has returned, which has already reset the pipes. If
                    // waiting throws, false is returned before the fields are cleared.
                    _serverLoopTask.Wait();
                    _serverLoopTask.Dispose();
                }

                _serverLoopTask = null;
                _cancellationTokenSource = null;

                // Reset pipes for here too, so overlay is notified of app exit
                ResetPipes();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public void DisconnectAll()
        {
            // The flag is written before the pipes are disposed, because afterwards there is
            // nothing to write to.
            SendFlagToOverlay(ResponseCodes.DISCONNECT);

            ResetPipes();
        }

        /// <summary>
        /// Sends data to overlay (if connected)
        /// Determines data type flag based on type of data
        /// Unsupported data types are not sent
        /// </summary>
        /// <typeparam name="T">Type of data</typeparam>
        /// <param name="data">Data to send</param>
        public void SendDataToOverlay<T>(T data)
        {
            // This check is repeated inside SendPacket, so JSON serialization can run outside the
            // lock.
            lock (_connectedOverlayLock)
            {
                if (_clientStream == null || !_clientStream.IsConnected)
                    return;
            }

            if(data == null)
                return;

            byte dataTypeFlag;

            // Type patterns also match derived types, and the first matching case wins. Any other
            // type is silently not sent.
            switch (data)
            {
                case GameStatusDto:
                    dataTypeFlag = ResponseCodes.GAME_STATUS_UPDATE;
                    break;
                case GameActivatedDto:
                    dataTypeFlag = ResponseCodes.CLIENT_GAME_ACTIVATED;
                    break;
                case  CheatStatusDto:
                    dataTypeFlag = ResponseCodes.CHEAT_STATUS_UPDATE;
                    break;
                case CheatValueDto:
                    dataTypeFlag = ResponseCodes.CHEAT_VALUE_UPDATE;
                    break;

                default:
                    return;
            }

            var packet = PreparePacket(dataTypeFlag, data);

            lock (_connectedOverlayLock)
            {
                SendPacket(packet);
            }

        }

        public void SendFlagToOverlay(byte flag)
        {
            // Without an object the packet is the single flag byte, with no length field.
            var packet = PreparePacket(flag);

            lock (_connectedOverlayLock)
            {
                SendPacket(packet);
            }
        }

        protected virtual void OnOverlayConnected()
        {
            OverlayConnected?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnOverlayDisconnected()
        {
            OverlayDisconnected?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnCheatStatusReceived(CheatStatusDto e)
        {
            CheatStatusReceived?.Invoke(this, e);
        }

        protected virtual void OnCheatValueReceived(CheatValueDto e)
        {
            CheatValueReceived?.Invoke(this, e);
        }

        protected virtual void OnGameStatusReceived(GameStatusDto e)
        {
            GameStatusReceived?.Invoke(this, e);
        }

        /// <summary>
        /// Raises OverlayDisconnected on every call, even when nothing was connected. This includes
        /// each pass through CreatePipeAndWaitForConnect.
        /// </summary>
        private void ResetPipes()
        {
            _serverStream?.Dispose();
            _serverStream = null;

            _clientStream?.Dispose();
            _clientStream = null;

            OnOverlayDisconnected();
        }

        /// <summary>
        /// Simple outer and inner loop to constantly handle connection
        /// Outer loop is for when either pipe gets disconnected, it recreates and tries again
        /// Inner loop is for when connection is successful
        ///     It will constantly check for disconnects
        ///     Reads data, breaks out if we cancelled halfway
        ///     Handles packets if we read successfully
        /// </summary>
        /// <param name="cancellationToken">Cancel</param>
        private async Task ServerLoop(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                //  Creates the pipe if null, and waits patiently until connection
                await CreatePipeAndWaitForConnect(cancellationToken);

                // Can we read data?
                try
                {
                    while (!cancellationToken.IsCancellationRequested && _serverStream != null && _clientStream != null &&
                           _serverStream.IsConnected && _clientStream.IsConnected)
                    {
                        // Exceptions from a read, from JSON parsing or from an event subscriber
                        // are swallowed here. The loop condition then decides whether the session
                        // continues.
                        try
                        {
                            var data = new byte[1];
                            // Returns 0 once the overlay closes its end. The loop condition then
                            // sees the disconnect and the outer loop recreates the pipes.
                            var amountRead = await _serverStream.ReadAsync(data, cancellationToken);
                            if (cancellationToken.IsCancellationRequested)
                                break;

                            if (amountRead > 0)
                            {
                                // Read first byte, contains what we got
                                var dataTypeFlag = data[0];

                                // Read data size (4 bytes Int32)
                                data = new byte[4];
                                // Length is read in machine byte order, matching
                                // BitConverter.GetBytes in PreparePacket.
                                await _serverStream.ReadAsync(data.AsMemory(0, 4), cancellationToken);
                                if (cancellationToken.IsCancellationRequested)
                                    break;

                                var dataSize = BitConverter.ToInt32(data, 0);

                                // A negative length ends this session, and the outer loop builds
                                // fresh pipes.
                                if (dataSize < 0)
                                    break;

                                // A zero-length packet carries only its flag and never reaches
                                // HandlePackets.
                                if (dataSize != 0)
                                {
                                    // Get data in chunks, the buffer only grows as bytes actually arrive
                                    using var received = new MemoryStream();
                                    // For example, a size of 3000 is read as 1024, 1024 and 952
                                    // bytes.
                                    var chunk = new byte[Math.Min(dataSize, 1024)];
                                    amountRead = 0;

                                    int dataLeft = dataSize;
                                    do
                                    {
                                        // Never requests more than dataLeft, so the next packet's
                                        // flag byte stays in the pipe.
                                        amountRead = await _serverStream.ReadAsync(chunk.AsMemory(0, Math.Min(chunk.Length, dataLeft)), cancellationToken);
                                        if (cancellationToken.IsCancellationRequested || amountRead == 0)
                                            break;

                                        received.Write(chunk, 0, amountRead);
                                        dataLeft -= amountRead;

                                    } while (dataLeft > 0);

                                    // A payload cut short by cancellation or end of stream is
                                    // dropped, and the session ends.
                                    if (cancellationToken.IsCancellationRequested || dataLeft > 0)
                                        break;

                                    HandlePackets(dataTypeFlag, received.ToArray());
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch(Exception)
                {
                }
            }

            // Reached only after cancellation, so the overlay sees both pipes close.
            ResetPipes();
        }

        private async Task CreatePipeAndWaitForConnect(CancellationToken cancellationToken)
        {
            try
            {
                // Every attempt starts with fresh pipe instances, so any half-connected pair from
                // the last session is dropped.
                ResetPipes();

                // Pipes are only on windows
                if (_serverStream == null && OperatingSystem.IsWindows())
                {
                    // Since we don't know the SID of the overlay, we allow all users access + 2 UWP SIDs

                    // Refs:
                    // https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-allowfromsids
                    // https://learn.microsoft.com/en-us/windows/win32/secauthz/well-known-sids
                    PipeAccessRule allowAccessRule = new PipeAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), PipeAccessRights.ReadWrite, AccessControlType.Allow);
                    PipeAccessRule allowAccessRuleMicrosoftGaming = new PipeAccessRule(
                        new SecurityIdentifier("S-1-15-2-576278695-2317919005-3037023702-190721441-3708569429-4008257795-2474014710"),
                        PipeAccessRights.ReadWrite, AccessControlType.Allow);

                    PipeAccessRule allowAccessRuleMicrosoftXboxApp = new PipeAccessRule(
                        new SecurityIdentifier("S-1-15-2-4013262908-3433375151-3805340595-2967506783-715996141-4005133822-750274465"),
                        PipeAccessRights.ReadWrite, AccessControlType.Allow);

                    PipeSecurity pipeSecurity = new PipeSecurity();
                    pipeSecurity.AddAccessRule(allowAccessRule);
                    pipeSecurity.AddAccessRule(allowAccessRuleMicrosoftGaming);
                    pipeSecurity.AddAccessRule(allowAccessRuleMicrosoftXboxApp);

                    // MaxAllowedServerInstances lets a new instance be created while another with
                    // the same name is still open.
                    _serverStream = NamedPipeServerStreamAcl.Create("cytavan\\overlay\\server", PipeDirection.In, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
                        1024, 1024, pipeSecurity);
                    _clientStream = NamedPipeServerStreamAcl.Create("cytavan\\overlay\\client", PipeDirection.Out, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous,
                        1024, 1024, pipeSecurity);

                    // Wait for an overlay process to connect
                    await _serverStream.WaitForConnectionAsync(cancellationToken);
                    // The overlay must connect the inbound pipe before the outbound one.
                    // Cancelling either wait throws, and that exception lands in the catch below.
                    await _clientStream.WaitForConnectionAsync(cancellationToken);

                    // Raise event to handle UI stuff
                    OnOverlayConnected();
                }
                // Without a pipe the server loop would come straight back, spinning and raising a disconnect each turn
                else await Task.Delay(1000, cancellationToken).ConfigureAwait(ConfigureAwaitOptions.SuppressThrowing);
            }
            catch (Exception ex)
            {
                // Errors, including cancellation, are logged and swallowed. ServerLoop then
                // decides from its token whether to try again.
                Console.WriteLine(ex.ToString());
            }
        }

        private void HandlePackets(byte dataTypeFlag, byte[] data)
        {
            // Encoding.Unicode is UTF-16 little-endian, the same encoding PreparePacket writes.
            var decodedString = Encoding.Unicode.GetString(data);

            switch (dataTypeFlag)
            {
                case ResponseCodes.GAME_STATUS_UPDATE:

                    var gameStatusDto = JsonSerializer.Deserialize<GameStatusDto>(decodedString);
                    if (gameStatusDto != null)
                        OnGameStatusReceived(gameStatusDto);
                    break;

                case ResponseCodes.CHEAT_STATUS_UPDATE:

                    var cheatStatusDto = JsonSerializer.Deserialize<CheatStatusDto>(decodedString);
                    if (cheatStatusDto != null)
                        OnCheatStatusReceived(cheatStatusDto);
                    break;

                case ResponseCodes.CHEAT_VALUE_UPDATE:

                    var cheatValueDto = JsonSerializer.Deserialize<CheatValueDto>(decodedString);
                    if(cheatValueDto != null)
                        OnCheatValueReceived(cheatValueDto);
                    break;

                // These flags are accepted from the overlay but have no effect.
                case ResponseCodes.CLIENT_GAME_LIST:
                    // Overlay is requesting game list, ignored
                    break;
                case ResponseCodes.CLIENT_GAME_ACTIVATED:
                    break;
                case ResponseCodes.DEACTIVATE_ALL:
                    break;
            }
        }

        /// <summary>
        /// Prepares packet to send with pipe
        /// Byte flag is what data type follows,Int32 for how much data is sent, then actual data
        /// </summary>
        /// <param name="flag">Byte flag</param>
        /// <param name="objectToSend">Object to send, use flag without object for disconnecting etc</param>
        /// <returns>Packet to write to stream</returns>
        private static byte[] PreparePacket(byte flag, object? objectToSend = null)
        {
            var packetPreparation = new List<byte> { flag };

            if (objectToSend != null)
            {
                // Convert to JSON
                var jsonString = JsonSerializer.Serialize(objectToSend);
                // The length is a byte count, not a character count. For example, "{}" gives 4
                // bytes, so the packet is 1 + 4 + 4 = 9 bytes.
                var jsonBytes = Encoding.Unicode.GetBytes(jsonString);
                // Order is Flag (Byte), Length (Int32), Data (endian depends on machine)
                packetPreparation.AddRange(BitConverter.GetBytes(jsonBytes.Length));
                packetPreparation.AddRange(jsonBytes);
            }

            return packetPreparation.ToArray();
        }

        /// <summary>
        /// Sends packet
        /// </summary>
        /// <param name="packet">Packet to send. Invalid writes reset the pipe</param>
        private void SendPacket(byte[] packet)
        {
            // Any write failure tears down both pipes. The server loop then sees the disconnect
            // and waits for a new connection.
            if (_clientStream != null && _clientStream.IsConnected)
            {
                try
                {
                    // Write packeted data to stream
                    _clientStream.Write(packet);
                }
                catch (Exception)
                {
                    ResetPipes();
                }
            }
        }
    }
}
