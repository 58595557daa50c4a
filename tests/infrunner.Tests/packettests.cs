/*
 * Sends PacketBuilder's bytes over a real loopback connection and reads them back with
 * PacketReader, as internalserver, client and server do.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using infrunner;
using Xunit;

namespace infrunner.Tests
{
    /// <summary>
    /// Each test gets a fresh loopback TCP pair from the constructor: a listener, a sending client,
    /// and the accepted receiving side wrapped in a PacketReader, all closed in Dispose. Tests
    /// build packets with PacketBuilder, send their raw bytes through the sender's socket, then
    /// read ids and strings back in the order written.
    /// </summary>
    public class packettests : IDisposable
    {
        private TcpListener listener;
        private TcpClient sender;
        private TcpClient receiver;
        private PacketReader reader;

        public packettests()
        {
            // Port 0 lets the OS choose a free port, which is read back from LocalEndpoint for
            // Connect.
            this.listener = new TcpListener(IPAddress.Loopback, 0);
            this.listener.Start();
            this.sender = new TcpClient();
            this.sender.Connect(IPAddress.Loopback, ((IPEndPoint)this.listener.LocalEndpoint).Port);
            // Connect has already queued the connection, so this accept returns at once on the
            // same thread.
            this.receiver = this.listener.AcceptTcpClient();
            // A missing byte then makes a read throw after five seconds instead of hanging the
            // test.
            this.receiver.ReceiveTimeout = 5000;
            this.reader = new PacketReader(this.receiver.GetStream());
        }

        public void Dispose()
        {
            this.reader.Dispose();
            this.receiver.Close();
            this.sender.Close();
            this.listener.Stop();
        }

        private void send(byte type, params string[] strings)
        {
            var packet = new PacketBuilder();
            packet.writePacketType(type);
            foreach (var s in strings)
            {
                packet.writeString(s);
            }
            this.sender.Client.Send(packet.getPacketBytes());
        }

        [Fact]
        public void joinThenChatIsReadInOrder()
        {
            var uid = Guid.NewGuid().ToString();
            this.send(1, "Player137", uid);
            this.send(5, "hello");

            Assert.Equal(1, this.reader.ReadByte());
            Assert.Equal("Player137", this.reader.readMessage());
            Assert.Equal(uid, this.reader.readMessage());
            Assert.Equal(5, this.reader.ReadByte());
            Assert.Equal("hello", this.reader.readMessage());
        }

        [Fact]
        public void emptyAndNonAsciiStringsComeBackTheSame()
        {
            // The empty string is just a zero length prefix; "Jöns" is 4 characters but 5 UTF-8
            // bytes, so the prefix must count bytes.
            this.send(5, "", "Jöns", "end");

            Assert.Equal(5, this.reader.ReadByte());
            Assert.Equal("", this.reader.readMessage());
            Assert.Equal("Jöns", this.reader.readMessage());
            Assert.Equal("end", this.reader.readMessage());
        }

        [Fact]
        public void packetSentInTwoPartsIsReadWhole()
        {
            var packet = new PacketBuilder();
            packet.writePacketType(5);
            packet.writeString("a message that arrives in two parts");
            var bytes = packet.getPacketBytes();
            // The 35-character ASCII string gives 1 id byte + 1 length byte + 35 = 37 bytes, so
            // half is 18 and the first send stops mid-string.
            var half = bytes.Length / 2;
            this.sender.Client.Send(bytes, 0, half, SocketFlags.None);
            var late = new Thread(() => { Thread.Sleep(200); this.sender.Client.Send(bytes, half, bytes.Length - half, SocketFlags.None); });
            late.Start();

            Assert.Equal(5, this.reader.ReadByte());
            Assert.Equal("a message that arrives in two parts", this.reader.readMessage());
            // The late send must finish before Dispose closes the sender.
            late.Join();
        }
    }
}
