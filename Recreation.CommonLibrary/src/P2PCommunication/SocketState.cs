/*
 * Holds one proxied connection: its id, socket, channel type, and a 1270-byte buffer in which
 * Length counts bytes still waiting for delivery, plus a retry counter. Dispose shuts down and
 * closes the socket and nulls the buffer; the proxy's loops take a null Buffer to mean the
 * connection is gone. Timestamps and counters are logged on Dispose only when isPrintLog was set
 * at construction.
 */
using System;
using System.Net.Sockets;

namespace Recreation.CommonLibrary.P2PCommunication
{
    public class SocketState : IDisposable
    {
        /// <summary>
        /// Each Receive reads at most this many bytes into Buffer.
        /// </summary>
        internal const int BUFFER_SIZE = 1270;

        private bool isPrintLog = false;

        public int Id { get; private set; }

        public byte[] Buffer { get; private set; }

        public Socket Socket { get; private set; }

        public P2PChannelType Type { get; private set; }

        /// <summary>
        /// Zero means the buffer is free to receive; above zero means that many leading bytes are
        /// still awaiting delivery.
        /// </summary>
        public int Length { get; set; }

        public DateTime AcceptTime { get; private set; }

        public DateTime CloseTime { get; private set; }

        public DateTime? FirstReceiveTime { get; set; }

        public DateTime LastReceiveTime { get; set; }

        public long ReceiveSize { get; set; }

        public int RetryCount { get; set; }

        public string GuidId { get; private set; }

        public SocketState(int id, Socket socket, P2PChannelType type, bool isPrintLog = false)
        {
            Buffer = new byte[SocketState.BUFFER_SIZE];
            Id = id;
            Socket = socket;
            Type = type;
            this.isPrintLog = isPrintLog;
            // Gives each state its own log identity, since a numeric Id can be given again after
            // its connection closes.
            GuidId = Guid.NewGuid().ToString();
            AcceptTime = DateTime.Now;
        }

        public void Dispose()
        {
            CloseTime = DateTime.Now;
            try
            {
                if (Socket != null)
                {
                    // Errors from shutdown or close are ignored; finally still clears the buffer.
                    Socket.Shutdown(SocketShutdown.Both);
                    Socket.Close();
                }
            }
            catch (Exception)
            {

            }
            finally
            {
                Length = 0;
                // A null Buffer is the disposed marker that the proxy's work loops check.
                Buffer = null;
            }

            if(isPrintLog)
            {
                var firstTime = FirstReceiveTime == null ? "null" : FirstReceiveTime.Value.ToString("yyyy-MM-dd HH:mm:ss.fff");
                SystemLogHelper.WriteLogInfo($"[{(int)Type}][{Id}][{GuidId}]Socket is Closed！" + $"AcceptTime：{AcceptTime.ToString("yyyy-MM-dd HH:mm:ss.fff")}，" + $"FirstReceiveTime：{firstTime}" + $"LastReceiveTime：{LastReceiveTime.ToString("yyyy-MM-dd HH:mm:ss.fff")}，" + $"CloseTime：{CloseTime.ToString("yyyy-MM-dd HH:mm:ss.fff")}，" + $"ReceiveSize：{ReceiveSize}，" + $"RetryCount：{RetryCount}");
            }
        }
    }
}
