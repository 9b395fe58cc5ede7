using Cytavan.Models.CompanionApps;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace MobileAppConnectivity.Models
{
    /// <summary>
    /// A verified companion app. Its packets are framed as AppServer sends them: type (UInt16),
    /// then for data types a length (Int32) and UTF-16 JSON; other types are bare flags.
    /// </summary>
    public class ConnectedApp
    {
        readonly TcpClient _tcpClient;
        readonly NetworkStream _stream;
        readonly CancellationTokenSource _cancellationTokenSource = new();
        readonly object _sendLock = new();

        public event EventHandler? AppDisconnected;
        public event EventHandler<CheatStatusDto>? CheatStatusReceived;
        public event EventHandler<CheatValueDto>? CheatValueReceived;
        public event EventHandler<ClientGamesListDto>? GameListReceived;
        public event EventHandler<GameStatusDto>? GameStatusReceived;

        public ConnectedApp(TcpClient tcpClient)
        {
            _tcpClient = tcpClient;
            _stream = tcpClient.GetStream();
            _ = Task.Run(() => ReadLoop(_cancellationTokenSource.Token));
        }

        public void SendPacket(byte[] packet)
        {
            try
            {
                lock (_sendLock)
                {
                    _stream.Write(packet);
                }
            }
            catch (Exception)
            {
                // the read loop ends on the closed client and reports the disconnect
                _tcpClient.Close();
            }
        }

        /// <summary>
        /// Closes the connection from this side; AppDisconnected is raised only when the app goes away
        /// </summary>
        public void Disconnect()
        {
            _cancellationTokenSource.Cancel();
            _tcpClient.Close();
        }

        private async Task ReadLoop(CancellationToken cancellationToken)
        {
            try
            {
                var header = new byte[4];
                while (!cancellationToken.IsCancellationRequested)
                {
                    await _stream.ReadExactlyAsync(header.AsMemory(0, 2), cancellationToken);
                    var packetType = BitConverter.ToUInt16(header, 0);
                    if (packetType is not (1 or 2 or 3 or 4 or 6))
                    {
                        continue;
                    }
                    await _stream.ReadExactlyAsync(header, cancellationToken);
                    var data = new byte[BitConverter.ToInt32(header, 0)];
                    await _stream.ReadExactlyAsync(data, cancellationToken);
                    if (data.Length != 0)
                    {
                        HandlePacket(packetType, Encoding.Unicode.GetString(data));
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Connected app: " + ex.Message);
            }
            if (!cancellationToken.IsCancellationRequested)
            {
                _tcpClient.Close();
                AppDisconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        private void HandlePacket(ushort packetType, string json)
        {
            switch (packetType)
            {
                case 1:
                    var gamesList = JsonSerializer.Deserialize<ClientGamesListDto>(json);
                    if (gamesList != null)
                        GameListReceived?.Invoke(this, gamesList);
                    break;
                case 2:
                    var gameStatus = JsonSerializer.Deserialize<GameStatusDto>(json);
                    if (gameStatus != null)
                        GameStatusReceived?.Invoke(this, gameStatus);
                    break;
                case 4:
                    var cheatStatus = JsonSerializer.Deserialize<CheatStatusDto>(json);
                    if (cheatStatus != null)
                        CheatStatusReceived?.Invoke(this, cheatStatus);
                    break;
                case 6:
                    var cheatValue = JsonSerializer.Deserialize<CheatValueDto>(json);
                    if (cheatValue != null)
                        CheatValueReceived?.Invoke(this, cheatValue);
                    break;
            }
        }
    }
}
