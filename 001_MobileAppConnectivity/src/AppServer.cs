using MobileAppConnectivity.Constants;
using MobileAppConnectivity.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Cytavan.Models.CompanionApps;

namespace MobileAppConnectivity
{
    /// <summary>
    /// Lets one mobile companion app at a time pair with this computer. The app is found through a
    /// UDP broadcast and told a TCP port in reply. It is admitted either because its device GUID
    /// matches the trusted one or because the user confirms its verification code through
    /// ConfirmConnection.
    /// </summary>
    public class AppServer
    {
        readonly string _computerName;

        //server thread
        readonly List<(Task, CancellationTokenSource)> _appConnectionTasks;
        /// <summary>
        /// Each entry pairs a handshake task with its own token source, so DisconnectAll can cancel
        /// handlers one by one. Completed entries are pruned whenever a new one is added.
        /// </summary>
        readonly object _appConnectionTasksLock = new();
        CancellationTokenSource? _cancellationTokenSource;
        Task? _serverLoopTask;
        readonly object _serverTaskLock = new();

        //App waiting for verification
        (TcpClient, int VerificationCode, string DeviceGuid)? _appWaitingForVerification;
        /// <summary>
        /// Guards the single client that has sent its verification message and is waiting for the
        /// user. Where both are needed, this lock is taken before _connectedAppLock.
        /// </summary>
        readonly object _appWaitingForVerificationLock = new();

        //Connected App
        ConnectedApp? _connectedApp;
        /// <summary>
        /// Set only after verification. From then on the ConnectedApp owns the TcpClient, so the
        /// handshake code must not close it.
        /// </summary>
        readonly object _connectedAppLock = new();


        public bool IsConnected => _connectedApp != null;

        //Trusted device
        string? _trustedDeviceGuid;
        /// <summary>
        /// When this GUID equals the one an app sends, the app is connected without asking the user
        /// for the code.
        /// </summary>
        readonly object _trustedDeviceLock = new();

        public event EventHandler? AppConnected;
        public event EventHandler? AppDisconnected;
        public event EventHandler<string?>? TrustedDeviceUpdated;
        public event EventHandler<VerificationMessageDto?>? VerificationMessageReceived;
        public event EventHandler<GameStatusDto>? GameStatusReceived;
        public event EventHandler<CheatValueDto>? CheatValueReceived;
        public event EventHandler<ClientGamesListDto>? GameListReceived;
        public event EventHandler<CheatStatusDto>? CheatStatusReceived;

        public AppServer()
        {
            _computerName = Environment.MachineName;
            _appConnectionTasks = [];
        }

        /// <summary>
        /// Returns false if the server loop is already running. The trusted GUID is replaced before
        /// that check, so it changes even on a false result.
        /// </summary>
        public bool Start(string? trustedDeviceGuid = null)
        {
            lock (_trustedDeviceLock)
            {
                _trustedDeviceGuid = trustedDeviceGuid;
            }
            lock (_serverTaskLock)
            {
                if (_serverLoopTask != null)
                {
                    return false;
                }
                _cancellationTokenSource = new CancellationTokenSource();
                _serverLoopTask = Task.Run(async () => await ServerLoop(_cancellationTokenSource.Token));
                return true;  
            }
        }

        /// <summary>
        /// Cancels the broadcast loop, waits for it, then drops the connected app. Handshake tasks
        /// already started are not cancelled here; DisconnectAll does that. Any exception turns
        /// into a false result.
        /// </summary>
        public bool Stop()
        {
            try
            {
                if (_serverLoopTask != null && _cancellationTokenSource != null)
                {
                    _cancellationTokenSource.Cancel();
                    // Blocks until the loop has closed its UDP socket, so a later Start can bind
                    // the same port again.
                    _serverLoopTask.Wait();
                    _serverLoopTask.Dispose();
                }
                _serverLoopTask = null;
                _cancellationTokenSource = null;
                lock (_connectedAppLock)
                {
                    if (_connectedApp != null)
                    {
                        _connectedApp.Disconnect();
                        _connectedApp.AppDisconnected -= ConnectedApp_AppDisconnected;

                        _connectedApp.CheatStatusReceived -= ConnectedApp_CheatStatusReceived;
                        _connectedApp.CheatValueReceived -= ConnectedApp_CheatValueReceived;
                        _connectedApp.GameListReceived -= ConnectedApp_GameListReceived;
                        _connectedApp.GameStatusReceived -= ConnectedApp_GameStatusReceived;

                        _connectedApp = null;
                    }
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With v true, the waiting client becomes the connected app and its GUID becomes the
        /// trusted one. With v false, it gets packet type 1004 and is closed. Nothing happens if no
        /// client is waiting or an app is already connected.
        /// </summary>
        public void ConfirmConnection(bool v)
        {
            lock (_appWaitingForVerificationLock)
            {
                if (_appWaitingForVerification != null)
                {
                    lock (_connectedAppLock)
                    {
                        if (_connectedApp == null)
                        {
                            if (v)
                            {
                                _connectedApp = new ConnectedApp(_appWaitingForVerification.Value.Item1);
                                _connectedApp.AppDisconnected += ConnectedApp_AppDisconnected;

                                _connectedApp.CheatStatusReceived += ConnectedApp_CheatStatusReceived;
                                _connectedApp.CheatValueReceived += ConnectedApp_CheatValueReceived;
                                _connectedApp.GameListReceived += ConnectedApp_GameListReceived;
                                _connectedApp.GameStatusReceived += ConnectedApp_GameStatusReceived;

                                // TrustedDeviceUpdated handlers run while the waiting, connected
                                // and trusted locks are all held, so a handler must not wait on
                                // another thread that needs them.
                                lock (_trustedDeviceLock)
                                {
                                    _trustedDeviceGuid = _appWaitingForVerification.Value.Item3;
                                    OnTrustedDeviceUpdated(_trustedDeviceGuid);
                                }
                                // Clearing the slot ends the wait loop in HandleAppConnection.
                                // That loop then sees _connectedApp set and leaves the socket open
                                // for ConnectedApp.
                                _appWaitingForVerification = null;
                                OnAppConnected();
                            }
                            else
                            {
                                var disconnectPacket = PreparePacket(1004);
                                _appWaitingForVerification.Value.Item1.Client.Send(disconnectPacket);
                                _appWaitingForVerification.Value.Item1.Close();
                                _appWaitingForVerification = null;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Null data and types without a packet number below are dropped silently, as is everything
        /// while no app is connected.
        /// </summary>
        public void SendDataToMobileApp<T>(T data)
        {
            // Checked first so no JSON is built when nobody is connected.
            lock (_connectedAppLock)
            {
                if (_connectedApp == null)
                {
                    return;
                }
            }
            if(data == null)
            {
                return;
            }
            ushort packetType;
            if(data is ClientGamesListDto)
            {
                packetType = 1;
            } else if(data is GameStatusDto)
            {
                packetType = 2;
            } else if (data is GameActivatedDto)
            {
                packetType = 3;
            } else if (data is CheatStatusDto)
            {
                packetType = 4;
            }else if (data is CheatValueDto)
            {
                packetType = 6;
            }
            else
            {
                return;
            }
            var packet = PreparePacket(packetType, data);
            // Checked again because the app can disconnect while the packet is serialized outside
            // the lock.
            lock (_connectedAppLock)
            {
                if (_connectedApp == null)
                {
                    return;
                }
                _connectedApp.SendPacket(packet);
            }
        }

        /// <summary>
        /// Sends only the 2-byte type, with no length or body.
        /// </summary>
        public void SendFlagToMobileApp(ushort flag)
        {
            var packet = PreparePacket(flag);
            lock (_connectedAppLock)
            {
                if (_connectedApp == null)
                {
                    return;
                }
                _connectedApp.SendPacket(packet);
            }
        }

        /// <summary>
        /// Drops the waiting and connected clients and forgets the trusted GUID, so the next app
        /// must confirm a code again. It then cancels every handshake task and blocks until each
        /// one ends.
        /// </summary>
        public void DisconnectAll()
        {
            lock (_appWaitingForVerificationLock)
            {
                if (_appWaitingForVerification != null)
                {
                    _appWaitingForVerification.Value.Item1.Close();
                    _appWaitingForVerification = null;
                }
            }
            lock (_connectedAppLock)
            {
                if (_connectedApp != null)
                {
                    _connectedApp.Disconnect();
                    _connectedApp.AppDisconnected -= ConnectedApp_AppDisconnected;

                    _connectedApp.CheatStatusReceived -= ConnectedApp_CheatStatusReceived;
                    _connectedApp.CheatValueReceived -= ConnectedApp_CheatValueReceived;
                    _connectedApp.GameListReceived -= ConnectedApp_GameListReceived;
                    _connectedApp.GameStatusReceived -= ConnectedApp_GameStatusReceived;

                    _connectedApp = null;
                }
            }
            lock (_trustedDeviceLock)
            {
                _trustedDeviceGuid = null;
                OnTrustedDeviceUpdated(_trustedDeviceGuid);
            }
            lock(_appConnectionTasksLock)
            {
                foreach ((var task, var cts) in _appConnectionTasks)
                {
                    if (task.IsCompleted)
                    {
                        task.Dispose();
                    }
                    else
                    {
                        // The token only interrupts the accept and the 200 ms delays. A handler
                        // inside a blocking Receive keeps Wait blocked until that Receive returns
                        // or times out.
                        cts.Cancel();
                        task.Wait();
                        task.Dispose();
                    }
                }
            }
        }
        protected virtual void OnTrustedDeviceUpdated(string? e)
        {
            TrustedDeviceUpdated?.Invoke(this, e);
        }
        protected virtual void OnAppConnected()
        {
            AppConnected?.Invoke(this, EventArgs.Empty);
        }

        protected virtual void OnVerificationMessageReceived(VerificationMessageDto? e)
        {
            VerificationMessageReceived?.Invoke(this, e);
        }
        /// <summary>
        /// Listens on UDP port 45267 on all IPv4 interfaces and starts one handshake task per valid
        /// broadcast. It runs until cancelled or until a socket error other than a timeout.
        /// </summary>
        private async Task ServerLoop(CancellationToken cancellationToken)
        {
            UdpClient broadcastUdpClient = new(AddressFamily.InterNetwork)
            {
                EnableBroadcast = true
            };
            EndPoint receiveFromSocket = new IPEndPoint(IPAddress.Any, 45267);
            broadcastUdpClient.Client.Blocking = false;
            broadcastUdpClient.Client.ReceiveTimeout = 500;
            broadcastUdpClient.Client.Bind(receiveFromSocket);
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // On cancellation ReceiveAsync throws OperationCanceledException. The general
                    // catch below logs it and leaves the loop, which is how Stop ends this method.
                    var receivedMessage = await broadcastUdpClient.ReceiveAsync(cancellationToken);
                    var message = receivedMessage.Buffer;
                    if (message.Length != 0)
                    {
                        // The identifier is compared as UTF-16 text, so the sender must encode it
                        // the same way.
                        var messageText = Encoding.Unicode.GetString(message);
                        if (messageText.Equals(ConnectionConstants.BROADCAST_IDENTIFIER, StringComparison.InvariantCulture))//identifier for whether it's truly from the companion app
                        {

                            // This source is not linked to the server token, so stopping the loop
                            // leaves started handshakes running until DisconnectAll cancels them.
                            // The server token given to Task.Run only stops a handler that has not
                            // yet started.
                            CancellationTokenSource runTcpCommunicationTokenSource = new CancellationTokenSource();
                            // we have received a UDP message now establish TCP connection
                            var task = Task.Run(async () => await HandleAppConnection(receivedMessage.RemoteEndPoint, _computerName, runTcpCommunicationTokenSource.Token), cancellationToken);

                            lock (_appConnectionTasksLock)
                            {
                                Console.WriteLine($"Task added {task.Id}");
                                _appConnectionTasks.Add((task, runTcpCommunicationTokenSource));
                                _appConnectionTasks.RemoveAll(t => t.Item1.IsCompleted);
                            }
                        }
                        else
                        {
                            Console.WriteLine("It looks like you are using an old version of the app. Please update the app on your mobile device.");
                        }
                    }
                    else if (message.Length == 0)
                    {
                        Console.WriteLine("Broadcast connection killed 1.");
                    }
                    else
                    {
                        Console.WriteLine("Broadcast connection killed 2.");
                    }

                }
                catch (SocketException ex)
                {
                    // SocketError.TimedOut is expected when no data is available to read.
                    Console.WriteLine("Socket Exception " + ex.Message);
                    if (ex.ErrorCode != 10060)
                    {
                        break;
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("General Exception " + ex.Message);
                    break;
                }
            }
            broadcastUdpClient?.Close();
        }

        /// <summary>
        /// Opens a TCP listener on an OS-assigned port, tells the app that port over UDP, then
        /// accepts a single client and runs the verification exchange with it. The listener is
        /// stopped on every exit path.
        /// </summary>
        private async Task HandleAppConnection(IPEndPoint mobileDeviceAddress, string computerName, CancellationToken cancellationToken)
        {
            IPEndPoint localEndpoint = new(IPAddress.Any, 0/*Dynamicly assigned port (check ENDPOINT instead)*/);
            TcpListener tcpListener = new(localEndpoint);
            try
            {
                tcpListener.Server.Blocking = false;
                tcpListener.Start();
                var localTcpEndpoint = (IPEndPoint?)tcpListener.Server.LocalEndPoint;
                if (localTcpEndpoint == null)
                {
                    return;
                }
                var responseObject = new BroadcastResponseDto
                {
                    ComputerName = computerName,
                    ServerPortNumber = localTcpEndpoint.Port,
                    CurrentGameName = ""
                };
                _ = JsonSerializer.Serialize(responseObject);

                // Packet type 1001 carries the JSON reply. It goes back to the address and port
                // the broadcast came from.
                var responseBytes = PreparePacket(1001, responseObject);
                var udpClient = new UdpClient(AddressFamily.InterNetwork);
                var sentBytes = await udpClient.SendAsync(responseBytes, responseBytes.Length, mobileDeviceAddress);
                udpClient.Close();

                // A short UDP send means the app never learned the port, so waiting for its
                // connection is pointless.
                if (sentBytes != responseBytes.Length)
                {
                    return;
                }

                // Accepts of an unknown socket type are retried up to 50 times, 200 ms apart, so
                // for about 10 s at most. Any real client sets the counter to 50, so this loop
                // serves exactly one client.
                int numberOfRetries = 0;
                do
                {
                    try
                    {
                        var tcpClient = await tcpListener.AcceptTcpClientAsync(cancellationToken);
                        //an accepted socket of unknown type is discarded and the accept is retried
                        if (tcpClient.Client.SocketType == SocketType.Unknown)
                        {
                            Console.WriteLine("SocketType " + Enum.GetName(SocketType.Unknown));
                            tcpClient?.Dispose();
                            numberOfRetries++;
                            await Task.Delay(200, cancellationToken);
                            continue;
                        }
                        if (!tcpClient.Client.Connected)
                        {
                            tcpClient.Close();
                            Console.WriteLine("Not Connected");
                            return;
                        }
                        else
                        {
                            Console.WriteLine("Connected");
                        }
                        //make it blocking for the rest of the function
                        tcpClient.ReceiveTimeout = 15000;
                        tcpClient.Client.Blocking = true;
                        // No further connections are accepted on this port once a client is in.
                        tcpListener.Stop();
                        numberOfRetries = 50;

                        VerificationMessageDto? verificationMessage = null;
                        byte[] packetType, receivedBytes, messageBytes, messageLengthBytes;
                        uint messageLength;
                        int totalBytesReceived, totalBytesReceivedA, bytesCurrentlyToBeReceived;
                        try
                        {
                            packetType = new byte[2];
                            // Only packet type 1002 is handled here.
                            if (tcpClient.Client.Receive(packetType) == 2)
                            {
                                var packetTypeValue = BitConverter.ToUInt16(packetType, 0);
                                if (packetTypeValue == 1002)
                                {
                                    messageLengthBytes = new byte[4];
                                    tcpClient.Client.Receive(messageLengthBytes);
                                    // The 4-byte length counts bytes of UTF-16 JSON, matching what
                                    // PreparePacket writes.
                                    messageLength = BitConverter.ToUInt32(messageLengthBytes);
                                    messageBytes = new byte[messageLength];
                                    totalBytesReceived = 0;
                                    totalBytesReceivedA = 0;
                                    bytesCurrentlyToBeReceived = (int)messageLength;
                                    // Reassembles the body across partial receives, each sized to
                                    // what is still missing. For a length of 100, a first receive
                                    // of 60 is copied at offset 0; the second asks for 40 and
                                    // copies them at offset 60. A zero-byte receive means the app
                                    // closed the connection. A receive that waits longer than 15 s
                                    // throws and is handled by the catch below.
                                    do
                                    {
                                        receivedBytes = new byte[bytesCurrentlyToBeReceived];
                                        totalBytesReceivedA = tcpClient.Client.Receive(receivedBytes);
                                        if (totalBytesReceivedA > 0)
                                        {
                                            if ((uint)totalBytesReceivedA == messageLength)
                                            {
                                                messageBytes = receivedBytes;
                                                Console.WriteLine(Encoding.Unicode.GetString(messageBytes) ?? "");

                                            }
                                            else if (bytesCurrentlyToBeReceived == totalBytesReceivedA)
                                            {
                                                Array.Copy(receivedBytes, 0, messageBytes, totalBytesReceived, totalBytesReceivedA);
                                                Console.WriteLine(Encoding.Unicode.GetString(messageBytes) ?? "");
                                            }
                                            else
                                            {
                                                Array.Copy(receivedBytes, 0, messageBytes, totalBytesReceived, totalBytesReceivedA);
                                                totalBytesReceived += totalBytesReceivedA;
                                            }
                                            bytesCurrentlyToBeReceived -= totalBytesReceivedA;
                                        }
                                        else
                                        {
                                            tcpClient.Close();
                                            return;
                                        }
                                    } while (bytesCurrentlyToBeReceived > 0);
                                    var messageAsText = Encoding.Unicode.GetString(messageBytes);
                                    verificationMessage = JsonSerializer.Deserialize<VerificationMessageDto>(messageAsText);
                                    if (verificationMessage == null)
                                    {
                                        tcpClient.Close();
                                        return;
                                    }
                                    // Only one app may be waiting or connected. Any later app gets
                                    // packet type 1005 and is closed.
                                    lock (_appWaitingForVerificationLock)
                                    {
                                        lock (_connectedAppLock)
                                        {
                                            if (_connectedApp != null || _appWaitingForVerification != null)
                                            {
                                                var disconnectPacket = PreparePacket(1005);
                                                tcpClient.Client.Send(disconnectPacket);
                                                tcpClient.Close();
                                                return;
                                            }
                                            else
                                            {
                                                _appWaitingForVerification = (tcpClient, verificationMessage.VerificationCode, verificationMessage.DeviceGuid);
                                            }
                                        }
                                    }
                                    lock (_trustedDeviceLock)
                                    {
                                        // A trusted device skips the code prompt: its waiting slot
                                        // is released at once and it becomes the connected app.
                                        if (!String.IsNullOrWhiteSpace(_trustedDeviceGuid) &&_trustedDeviceGuid.Equals(verificationMessage.DeviceGuid))
                                        {
                                            lock (_appWaitingForVerificationLock)
                                            {
                                                lock (_connectedAppLock)
                                                {
                                                    _appWaitingForVerification = null;
                                                    if (_connectedApp == null)
                                                    {
                                                        _connectedApp = new ConnectedApp(tcpClient);
                                                        _connectedApp.AppDisconnected += ConnectedApp_AppDisconnected;

                                                        _connectedApp.CheatStatusReceived += ConnectedApp_CheatStatusReceived;
                                                        _connectedApp.CheatValueReceived += ConnectedApp_CheatValueReceived;
                                                        _connectedApp.GameListReceived += ConnectedApp_GameListReceived;
                                                        _connectedApp.GameStatusReceived += ConnectedApp_GameStatusReceived;

                                                        OnAppConnected();
                                                        return;
                                                    }
                                                    else
                                                    {
                                                        var disconnectPacket = PreparePacket(1005);
                                                        tcpClient.Client.Send(disconnectPacket);
                                                        tcpClient.Close();
                                                        return;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    //provide verification code to the user

                                    OnVerificationMessageReceived(verificationMessage);
                                    
                                    //wait for either timeout or verification accept/deny.
                                    int i = 0;
                                    // Each pass sleeps 200 ms, so the longest wait is
                                    // VERIFICATION_TIMEOUT × 200 ms. The wait ends early when
                                    // ConfirmConnection, DisconnectAll or a failure clears the
                                    // waiting slot.
                                    for (i = 0; i < ConnectionConstants.VERIFICATION_TIMEOUT; i++)
                                    {
                                        lock (_appWaitingForVerificationLock)
                                        {


                                            if (_appWaitingForVerification != null)
                                            {
                                                if (_appWaitingForVerification.Value.VerificationCode == verificationMessage.VerificationCode)
                                                {
                                                    if (i % 25 == 0)
                                                    {
                                                        //every 5 seconds send a packet in order to check for disconnects.
                                                        var packet2 = BitConverter.GetBytes((ushort)1000);
                                                        // A short send means the app is gone, so the slot is
                                                        // freed for another device.
                                                        if (tcpClient.Client.Send(packet2) != packet2.Length)
                                                        {
                                                            tcpClient.Close();
                                                            _appWaitingForVerification = null;
                                                            return;
                                                        }
                                                    }
                                                }
                                                else //another client is waiting, just close this one
                                                {
                                                    tcpClient.Close();
                                                    return;
                                                }
                                            }
                                            else //else it has been cancelled/accepted/declined
                                            {
                                                break;
                                            }
                                        }
                                        await Task.Delay(200, cancellationToken);
                                    }
                                    // i reaches the limit only when the loop was not left by
                                    // break, that is, when the user never answered.
                                    if (i >= ConnectionConstants.VERIFICATION_TIMEOUT)//connection verification timeout
                                    {
                                        lock (_appWaitingForVerificationLock)
                                        {
                                            // Packet type 1006 is sent before closing on timeout.
                                            var disconnectPacket = BitConverter.GetBytes((ushort)1006);
                                            tcpClient.Client.Send(disconnectPacket);
                                            tcpClient.Close();
                                            _appWaitingForVerification = null;
                                            return;
                                        }
                                    }
                                    else
                                    {
                                        // After an accept the socket belongs to ConnectedApp and
                                        // must stay open. After a decline or DisconnectAll it is
                                        // closed here.
                                        lock (_connectedAppLock)
                                        {
                                            if (_connectedApp != null)
                                            {
                                                return;
                                            }
                                        }
                                        tcpClient.Close();
                                        return;
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("Exception: " + ex.Message);
                            // The waiting slot can only have been claimed after the message was
                            // parsed, so it is cleared only in that case.
                            if (verificationMessage != null)
                            {
                                lock (_appWaitingForVerificationLock)
                                {
                                    _appWaitingForVerification = null;
                                }
                            }
                            tcpClient.Close();
                            return;
                        }
                        finally
                        {
                            verificationMessage = null;
                        }
                    }
                    catch (SocketException ex)
                    {
                        if (ex.ErrorCode != 10060 && ex.ErrorCode != 10035)//timeouts and would-block are expected when the app is closed while waiting
                        {
                            Console.WriteLine($"SocketException: {ex.ErrorCode}");
                        }
                        return;
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("Exception after broadcast response: " + ex.Message);
                        return;
                    }
                }
                while (numberOfRetries < 50);
            }
            finally
            {
                tcpListener?.Stop();
            }
        }

        /// <summary>
        /// Layout: a 2-byte type, then, only when an object is given, a 4-byte byte count and the
        /// UTF-16 JSON. The integers are in the machine's byte order via BitConverter. An object
        /// serializing to {} is 2 chars or 4 bytes, giving a packet of 2 + 4 + 4 = 10 bytes; a flag
        /// alone is 2 bytes.
        /// </summary>
        private static byte[] PreparePacket(ushort flag, object? objectToSend = null)
        {
            List<byte> packet = [.. BitConverter.GetBytes(flag)];
            if (objectToSend != null)
            {
                var objectBytes = Encoding.Unicode.GetBytes(JsonSerializer.Serialize(objectToSend));
                packet.AddRange(BitConverter.GetBytes(objectBytes.Length));
                packet.AddRange(objectBytes);
            }
            return packet.ToArray();
        }

        // CONNECTED APP ACTIONS

        private void ConnectedApp_AppDisconnected(object? sender, EventArgs e)
        {
            Console.WriteLine(GetType().Name);
            // The event is raised after the lock is released, so handlers run without holding
            // _connectedAppLock.
            lock (_connectedAppLock)
            {
                if (_connectedApp != null)
                {
                    _connectedApp.AppDisconnected -= ConnectedApp_AppDisconnected;

                    _connectedApp.CheatStatusReceived -= ConnectedApp_CheatStatusReceived;
                    _connectedApp.CheatValueReceived -= ConnectedApp_CheatValueReceived;
                    _connectedApp.GameListReceived -= ConnectedApp_GameListReceived;
                    _connectedApp.GameStatusReceived -= ConnectedApp_GameStatusReceived;

                    _connectedApp = null;
                }
            }
            AppDisconnected?.Invoke(this, EventArgs.Empty);
        }

        private void ConnectedApp_CheatStatusReceived(object? sender, CheatStatusDto e)
        {
            Console.WriteLine("ConnectedApp_CheatStatusReceived");
            CheatStatusReceived?.Invoke(this, e);
        }

        private void ConnectedApp_CheatValueReceived(object? sender, CheatValueDto e)
        {
            Console.WriteLine("ConnectedApp_CheatValueReceived");
            CheatValueReceived?.Invoke(this, e);
        }

        private void ConnectedApp_GameListReceived(object? sender, ClientGamesListDto e)
        {
            Console.WriteLine("ConnectedApp_GameListReceived");
            GameListReceived?.Invoke(this, e);
        }

        private void ConnectedApp_GameStatusReceived(object? sender, GameStatusDto e)
        {
            Console.WriteLine("ConnectedApp_GameStatusReceived");
            GameStatusReceived?.Invoke(this, e);
        }
    }
}
