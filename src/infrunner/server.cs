/*
 * Connecting side of the link: it opens one TcpClient to the listening side, sends a connect
 * packet with the chosen name, then reads incoming packets on a background task. UI updates go
 * through the window's Dispatcher because the read loop runs off the UI thread. connectToServer
 * must run before sendMessage, since both use the socket it connects.
 */
using System.Net.Sockets;
using System.Threading.Tasks;

namespace infrunner
{
    public class server
    {
        MainWindow main;
        TcpClient client;
        public PacketReader packetreader;
        string username;
        string ip;
        int port;
        public server(MainWindow main)
        {
            this.main = main;
            this.client = new TcpClient();
        }
        public void connectToServer(string username, string ip, int port)
        {
            // A second call after connecting does nothing, so only one read loop is started.
            if (!client.Connected)
            {
                client.Connect(ip, port);
                packetreader = new PacketReader(client.GetStream());
                // With an empty name no connect packet is sent, but the read loop still starts.
                if (!string.IsNullOrEmpty(username))
                {
                    this.username = username;
                    var connectpacket = new PacketBuilder();
                    connectpacket.writePacketType(1);
                    connectpacket.writeString(username);
                    client.Client.Send(connectpacket.getPacketBytes());
                }
                readPackets();
            }
        }

        public void readPackets()
        {
            Task.Run(() =>
            {
                while (true)
                {
                    var packetid = packetreader.ReadByte();
                    switch (packetid)
                    {
                        case 1:
                            main.Dispatcher.Invoke(() => main.messages.Items.Add($"Packet {packetid} received"));
                            var connectedUsername = packetreader.readMessage();
                            var connectedUid = packetreader.readMessage();
                            handlePlayerConnect(connectedUsername);
                            break;
                        case 5:
                            var message = packetreader.readMessage();
                            main.Dispatcher.Invoke(() => main.messages.Items.Add(message));
                            break;
                        case 10:
                            var leftUid = packetreader.readMessage();
                            break;
                    }
                }
            });
        }

        public void sendMessage(string message)
        {
            var packetb = new PacketBuilder();
            packetb.writePacketType(5);
            packetb.writeString(message);
            client.Client.Send(packetb.getPacketBytes());
        }

        void handlePlayerConnect(string message)
        {
            // Invoke runs the add on the UI thread and waits for it, as the list belongs to the
            // window.
            main.Dispatcher.Invoke(() => main.messages.Items.Add(message + " joined"));
        }
    }

}
