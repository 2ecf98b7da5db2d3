/*
 * Relays traffic from a TCP proxy server at Config.IP to a game socket, starting the proxy
 * connection asynchronously when constructed. Each chunk received from the proxy is sent to the
 * game socket and logged as hex, and any error closes both sockets. Outbound data goes through
 * Send, which first waits for the connect attempt to finish.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace FS_CLIENT.Networking.Proxy
{
    class ProxyClient
    {
        /// <summary>
        /// pSocket is the proxy connection created here; gClient is the game socket that receives
        /// relayed data and is closed on failure.
        /// </summary>
        Socket pSocket, gClient;
        byte[] _buffer;
        /// <summary>
        /// Kept so Send can wait on the pending connect.
        /// </summary>
        IAsyncResult connecting;

        public ProxyClient(Socket gameSocket)
        {
            gClient = gameSocket;
            pSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // Port 11101 is the proxy server, apart from the file-check port 11100.
            connecting = pSocket.BeginConnect(new IPEndPoint(IPAddress.Parse(Config.IP), 11101), new AsyncCallback(OnConnect), null);
        }

        void OnConnect(IAsyncResult ar)
        {
            try
            {
                pSocket.EndConnect(ar);

                _buffer = new byte[1024];
                pSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch
            {
                // A failed connect closes only the game socket.
                gClient.Close();
            }
        }

        void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int fin = pSocket.EndReceive(ar);
                // Zero bytes means the proxy closed, so relaying to the game stops.
                if (fin == 0)
                {
                    pSocket.Close();
                    gClient.Close();
                    return;
                }

                // Only the received bytes are forwarded to the game socket.
                Array.Resize(ref _buffer, fin);
                gClient.Send(_buffer);

                // Hex output, e.g. bytes 0x01 0xAB print as "01-AB".
                Console.WriteLine(BitConverter.ToString(_buffer));
              
                // This restores full capacity after trimming.
                _buffer = new byte[1024];
                pSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch
            {
                pSocket.Close();
                gClient.Close();
            }
        }

        public void Send(byte[] buffer)
        {
            // Blocks until the connect attempt completes, whether it succeeded or not.
            connecting.AsyncWaitHandle.WaitOne();
            pSocket.Send(buffer);
        }
    }
}
