/*
 * Reads the packets that PacketBuilder writes from a connection's stream: ReadByte gives the next
 * packet id and readMessage the next length-prefixed UTF-8 string. Both block until all of their
 * bytes have arrived, however TCP splits them, and throw once the connection is closed.
 */
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace infrunner
{
    public class PacketReader : BinaryReader
    {
        public PacketReader(NetworkStream stream) : base(stream, Encoding.UTF8)
        {
        }

        public string readMessage()
        {
            return this.ReadString();
        }
    }
}
