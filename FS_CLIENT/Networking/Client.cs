/*
 * Opens a TCP connection to the address in Config.IP on port 11100 and then keeps reading from it,
 * handing each chunk received to Handle.Packet along with the socket. Connect starts the chain,
 * OnConnect finishes the handshake and posts the first receive, and each ReceiveCallback posts the
 * next, so only one receive is pending at a time. Send writes on the same socket without waiting
 * for that loop.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace FS_CLIENT.Networking
{
    class Client
    {
        Socket client;
        byte[] _buffer;

        public Client()
        {
            client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
        }

        public void Connect()
        {
            try
            {
                client.BeginConnect(new IPEndPoint(IPAddress.Parse(Config.IP), 11100), new AsyncCallback(OnConnect), null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        void OnConnect(IAsyncResult ar)
        {
            try
            {
                client.EndConnect(ar);

                _buffer = new byte[1024];
                client.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch
            {
                MessageBox.Show("A connection attempt failed because the connected party did not properly respond after a period of time, or established connection failed because connection host has failed to respond.");
                // Any connect failure ends the whole application.
                Application.Exit();
            }
          
        }

        void ReceiveCallback(IAsyncResult ar)
        {
            try
            {
                int fin = client.EndReceive(ar);
                // Zero bytes means the peer closed the connection; returning without a new
                // BeginReceive ends the loop.
                if (fin == 0)
                    return;

                // Shrinks the array to the bytes actually read, so 300 bytes received gives
                // Handle.Packet a 300-byte array.
                Array.Resize(ref _buffer, fin);

                Handle.Packet(_buffer, client);

                // A new 1024-byte array replaces the shrunk one passed to Handle.Packet.
                _buffer = new byte[1024];
                client.BeginReceive(_buffer, 0, _buffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch (SocketException ex)
            {
                Console.WriteLine(ex.Message);
            }
        }

        public void Send(byte[] buffer)
        {
            client.Send(buffer);
        }
    }
}
