/*
 * Handles one accepted connection on the listening side: the constructor reads the opening packet
 * to learn the player's name, gives the player a new Guid, then starts a background loop. The loop
 * reads a one-byte id per packet and calls the matching broadcast on the shared internalserver.
 * The constructor blocks until that name arrives; the accept loop creates it on a task of its own.
 */
using System;
using System.Net.Sockets;
using System.Runtime.ConstrainedExecution;
using System.Threading.Tasks;

namespace infrunner
{
    public class client
    {
        public string username;
        public Guid uid;
        public TcpClient clientsocket;
        public PacketReader packetreader;
        public internalserver intserver;
        public client(TcpClient client1, internalserver server)
        {
            intserver = server;
            clientsocket = client1;
            uid = Guid.NewGuid();
            packetreader = new PacketReader(clientsocket.GetStream());
            // Packet id of the opening packet, read and discarded; the name string follows it.
            var initial = packetreader.ReadByte();
            username = packetreader.readMessage();
            Console.WriteLine($"Client made a connection with username {username} and uid {uid}");
            Task.Run(() => process());
        }
        void process()
        {
            try
            {
                while (true)
                {
                    var packetid = packetreader.ReadByte();
                    switch (packetid)
                    {
                        case 1:
                            var usern = packetreader.readMessage();
                            intserver.sendConnection();
                            break;
                        case 5:
                            var message = packetreader.readMessage();
                            intserver.sendMessageToPlayers(message);
                            break;
                        case 10:
                            var uid1 = packetreader.readMessage();
                            intserver.sendDisconnect(uid.ToString());
                            break;
                    }
                    
                }    
            }
            catch (Exception exception)
            {
                // Any read or send failure ends the loop, closes this socket and drops this player
                // from the shared list, telling the others that it left.
                clientsocket.Close();
                intserver.sendDisconnect(uid.ToString());
                return;
            }
            
        }
    }
}
