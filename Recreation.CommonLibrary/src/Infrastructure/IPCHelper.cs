/*
 * Client side of the pipe to the sync program. One call sends a message type, a command and a
 * UTF-8 text (each length-prefixed, little-endian) and returns the text of the reply; an
 * unreachable pipe gives an empty string.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace Recreation.CommonLibrary.Infrastructure
{
    public class IPCHelper
    {
        private const string PipePrefix = @"\\.\pipe\";

        private const int ConnectTimeout = 3000;

        /// <summary>
        /// 向同步程序发送命令并返回应答
        /// </summary>
        public static string IPCClientSend(string pipeName, uint msgType, uint command = 0, string data = "")
        {
            string name = pipeName.StartsWith(PipePrefix) ? pipeName.Substring(PipePrefix.Length) : pipeName;
            try
            {
                using (NamedPipeClientStream pipe = new NamedPipeClientStream(".", name, PipeDirection.InOut))
                {
                    pipe.Connect(ConnectTimeout);
                    byte[] body = Encoding.UTF8.GetBytes(data ?? string.Empty);
                    BinaryWriter writer = new BinaryWriter(pipe);
                    writer.Write(msgType);
                    writer.Write(command);
                    writer.Write(body.Length);
                    writer.Write(body);
                    writer.Flush();

                    BinaryReader reader = new BinaryReader(pipe);
                    int length = reader.ReadInt32();
                    return Encoding.UTF8.GetString(reader.ReadBytes(length));
                }
            }
            catch (Exception ex)
            {
                SystemLogHelper.WriteErrorInfo(string.Format("ipc client send {0}/{1} failed:", msgType, command), ex);
                return string.Empty;
            }
        }
    }
}
