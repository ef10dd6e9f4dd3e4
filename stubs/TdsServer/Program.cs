/*
 * Stand-in for a SQL Server, which can't be had here: it listens on a loopback port and speaks
 * just enough TDS for a client to log in. PRELOGIN is answered with encryption not supported;
 * LOGIN7 with LOGINACK (TDS 7.4) and DONE when the user name and password are the ones it was
 * started with, and with a login error otherwise. It runs no queries.
 *
 * Usage: TdsServer.exe PORT USER PASSWORD
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TdsServer
{
    internal class Program
    {
        private const byte PreLogin = 0x12;
        private const byte Login7 = 0x10;
        private const byte TabularResult = 0x04;

        private static string user;
        private static string password;

        private static void Main(string[] args)
        {
            user = args[1];
            password = args[2];

            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("TDS stand-in listening on 127.0.0.1:{0}", args[0]);

            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            try
            {
                using (client)
                {
                    NetworkStream stream = client.GetStream();
                    byte type;
                    byte[] message;

                    while ((message = ReadMessage(stream, out type)) != null)
                    {
                        if (type == PreLogin)
                        {
                            WritePacket(stream, TabularResult, PreLoginResponse());
                        }
                        else if (type == Login7)
                        {
                            string loginUser = Encoding.Unicode.GetString(LoginField(message, 40));
                            string loginPassword = Deobfuscate(LoginField(message, 44));
                            bool ok = loginUser == user && loginPassword == password;

                            WritePacket(stream, TabularResult, ok ? LoginAck() : LoginError(loginUser));
                            if (!ok)
                            {
                                return;
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
            }
        }

        /// <summary>
        /// Reads packets up to the one marked end of message and returns their joined payloads, or
        /// null when the client has closed the connection.
        /// </summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream payload = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;

            do
            {
                if (!ReadFully(stream, header, 8))
                {
                    return null;
                }
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(stream, body, body.Length))
                {
                    return null;
                }
                payload.Write(body, 0, body.Length);
            }
            while ((header[1] & 0x01) == 0);

            return payload.ToArray();
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int count)
        {
            int read = 0;
            while (read < count)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return false;
                }
                read += n;
            }
            return true;
        }

        private static void WritePacket(Stream stream, byte type, byte[] payload)
        {
            int length = payload.Length + 8;
            byte[] header = { type, 0x01, (byte)(length >> 8), (byte)length, 0, 0, 1, 0 };
            stream.Write(header, 0, 8);
            stream.Write(payload, 0, payload.Length);
            stream.Flush();
        }

        /// <summary>
        /// Options VERSION, ENCRYPTION (not supported), INSTOPT and MARS, each as token, offset and
        /// length, then their data.
        /// </summary>
        private static byte[] PreLoginResponse()
        {
            byte[][] data = { new byte[] { 15, 0, 0, 0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] tokens = { 0x00, 0x01, 0x02, 0x04 };
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            int offset = tokens.Length * 5 + 1;

            for (int i = 0; i < tokens.Length; i++)
            {
                w.Write(tokens[i]);
                WriteBigEndian(w, (ushort)offset);
                WriteBigEndian(w, (ushort)data[i].Length);
                offset += data[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] d in data)
            {
                w.Write(d);
            }
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private static byte[] LoginAck()
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            byte[] progName = Encoding.Unicode.GetBytes("TdsServer");

            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + 1 + progName.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write((byte)(progName.Length / 2));
            w.Write(progName);
            w.Write(new byte[] { 15, 0, 0, 0 });
            WriteDone(w, 0);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private static byte[] LoginError(string loginUser)
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            byte[] text = Encoding.Unicode.GetBytes(String.Format("Login failed for user '{0}'.", loginUser));
            byte[] server = Encoding.Unicode.GetBytes("TdsServer");

            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + text.Length + 1 + server.Length + 1 + 4));
            w.Write(18456);
            w.Write((byte)1);
            w.Write((byte)14);
            w.Write((ushort)(text.Length / 2));
            w.Write(text);
            w.Write((byte)(server.Length / 2));
            w.Write(server);
            w.Write((byte)0);
            w.Write(1);
            WriteDone(w, 0x0002);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private static void WriteDone(BinaryWriter w, ushort status)
        {
            w.Write((byte)0xFD);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(0L);
        }

        private static void WriteBigEndian(BinaryWriter w, ushort value)
        {
            w.Write((byte)(value >> 8));
            w.Write((byte)value);
        }

        /// <summary>
        /// The bytes of a LOGIN7 text field, whose offset and length in characters stand at the
        /// given position of the message.
        /// </summary>
        private static byte[] LoginField(byte[] message, int position)
        {
            byte[] field = new byte[BitConverter.ToUInt16(message, position + 2) * 2];
            Array.Copy(message, BitConverter.ToUInt16(message, position), field, 0, field.Length);
            return field;
        }

        /// <summary>
        /// LOGIN7 sends each byte of the password with its nibbles swapped, then XORed with 0xA5.
        /// </summary>
        private static string Deobfuscate(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                int b = bytes[i] ^ 0xA5;
                bytes[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            return Encoding.Unicode.GetString(bytes);
        }
    }
}
