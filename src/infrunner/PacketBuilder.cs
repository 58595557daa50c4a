/*
 * Builds one packet for the multiplayer link: a one-byte packet id, then each string with its
 * UTF-8 byte length ahead of its bytes. getPacketBytes gives what was written so far, ready for
 * Socket.Send; PacketReader reads the same layout back.
 */
using System.IO;
using System.Text;

namespace infrunner
{
    public class PacketBuilder
    {
        private MemoryStream packet;
        private BinaryWriter writer;
        public PacketBuilder()
        {
            this.packet = new MemoryStream();
            this.writer = new BinaryWriter(this.packet, Encoding.UTF8);
        }

        public void writePacketType(byte type)
        {
            this.writer.Write(type);
        }

        public void writeString(string message)
        {
            this.writer.Write(message); // length prefix, then the UTF-8 bytes
        }

        public byte[] getPacketBytes()
        {
            this.writer.Flush();
            return this.packet.ToArray();
        }
    }
}
