/*
 * Forwards what the game sends. Listen binds the static listener and starts the accept loop. Each
 * accepted socket gets a GameClient, which builds its own ProxyClient and keeps one receive
 * pending at a time. Every chunk received goes on to proxy.Send.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace FS_CLIENT.Networking.Proxy
{
    // The game's side of the proxy: each game connection on 127.0.0.1:11102 gets its ProxyClient.
    class GameClient
    {
        static Socket listener;
        Socket gSocket;
        ProxyClient proxy;
        byte[] _buffer = new byte[1024];

        public static void Listen()
        {
            listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            listener.Bind(new IPEndPoint(IPAddress.Loopback, 11102));
            listener.Listen(10);
            listener.BeginAccept(new AsyncCallback(OnAccept), null);
        }

        static void OnAccept(IAsyncResult ar)
        {
            new GameClient(listener.EndAccept(ar));
            // Accepting again only after the previous accept has finished keeps one accept
            // pending. Without this line, only the first game connection would be taken.
            listener.BeginAccept(new AsyncCallback(OnAccept), null);
        }

        GameClient(Socket gameSocket)
        {
            gSocket = gameSocket;
            proxy = new ProxyClient(gameSocket);
            gSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
        }

        void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int fin = gSocket.EndReceive(ar);
                // Zero bytes means the game closed its side; no new receive is started, so this
                // connection's loop stops.
                if (fin == 0)
                    return;

                // Shrinking the buffer to the count received means proxy.Send gets only real
                // bytes: "game bytes" turns the 1024-byte buffer into 10 bytes.
                Array.Resize(ref _buffer, fin);
                proxy.Send(_buffer);

                // After the resize, _buffer is only fin bytes long. A fresh 1024-byte array
                // restores the full receive size, and this code never writes into the array that
                // was just sent.
                _buffer = new byte[1024];
                gSocket.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch (Exception ex)
            {
                // Any failure, such as a reset connection, is printed and ends this connection's
                // receive loop without closing gSocket.
                Console.WriteLine(ex.Message);
            }
        }
    }
}
