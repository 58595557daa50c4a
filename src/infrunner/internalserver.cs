/*
 * Accepts TCP connections and fans packets out to every connected player. Each accepted socket
 * becomes a client on its own task, which reads its name and then runs its own read loop. The
 * client list is shared with those loops, which call back into the broadcast methods and lock the
 * list while they use it. The accept loop runs inside the constructor, so construction blocks the
 * calling thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Documents;
using System.Windows.Interop;

namespace infrunner
{
    public class internalserver
    {
        MainWindow main;
        private TcpListener listener;
        private List<client> users;
        private string ip;
        private int port;
        public internalserver(MainWindow main, string ip, int port)
        {
            this.main = main;
            users = new List<client>();
            Console.WriteLine("Starting InfRunner Internal Server");
            Console.WriteLine("InfRunner " + this.main.version);
            this.ip = ip;
            this.port = port;
            startListening(ip, port);
        }

        public void start()
        {
            startListening(ip, port);
        }

        public void startListening(string ip, int port)
        {
            listener = new TcpListener(IPAddress.Parse(ip), port);
            listener.Start();
            while (true)
            {
                var accepted = listener.AcceptTcpClient();
                Task.Run(() => // a peer that sends no name holds up only its own task
                {
                    var newclient = new client(accepted, this);
                    lock (users) { users.Add(newclient); }
                    sendConnection();
                });
            }
        }

        public void sendConnection()
        {
            // Sends each connected player one id 1 packet per connected player, carrying that
            // player's name and uid. With 3 players this makes 9 sends, so a newcomer learns
            // everyone and the existing players learn the newcomer.
            lock (users)
            {
                foreach (var p in users)
                {
                    foreach (var o in users)
                    {
                        var packetb = new PacketBuilder();
                        packetb.writePacketType(1);
                        packetb.writeString(o.username);
                        packetb.writeString(o.uid.ToString());
                        p.clientsocket.Client.Send(packetb.getPacketBytes());
                    }
                }
            }
        }

        public void sendMessageToPlayers(string message)
        {
            lock (users)
            {
                foreach (var p in users)
                {
                    var packetb = new PacketBuilder();
                    packetb.writePacketType(5);
                    packetb.writeString(message);
                    p.clientsocket.Client.Send(packetb.getPacketBytes());
                }
            }
        }

        public void sendDisconnect(string uid)
        {
            // Matches on the uid's string form; an unknown uid returns without sending anything.
            lock (users)
            {
                var leaving = users.Where(player => player.uid.ToString() == uid).FirstOrDefault();
                if (leaving == null)
                {
                    return;
                }
                // Removed before broadcasting, so the leaving player gets neither the id 10 packet
                // nor the left message.
                users.Remove(leaving);
                foreach (var player in users)
                {
                    var packet = new PacketBuilder();
                    packet.writePacketType(10);
                    packet.writeString(uid);
                    player.clientsocket.Client.Send(packet.getPacketBytes());
                }
                sendMessageToPlayers(leaving.username + " left.");
            }
        }
    }
}
