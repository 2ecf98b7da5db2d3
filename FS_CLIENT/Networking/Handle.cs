/*
 * Decodes one message and acts on its header: a file list is answered with hashes of those files,
 * a success starts the local game listener, and a ban or manipulation report ends the application
 * after a message box. Header values with no case here are ignored.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using FS_CLIENT.Networking.Proxy;

namespace FS_CLIENT.Networking
{
    static class Handle
    {
        // A packet is its Headers value, two bytes, then UTF-8 text.
        public static void Packet(byte[] packet, Socket client)
        {
            // A packet shorter than two bytes throws here, before any header is read.
            var header = (Headers)BitConverter.ToUInt16(packet, 0);
            // All bytes after the header are treated as text, so the caller must pass exactly one
            // whole message.
            string text = Encoding.UTF8.GetString(packet, 2, packet.Length - 2);
            switch (header)
            {
                case Headers.FileList:
                    // One MD5 a line, in the list's order; a missing file gives an empty line.
                    var md5 = MD5.Create();
                    // Names are resolved against the working directory. Select is lazy, so the
                    // hashing runs inside string.Join on the next line. Each hash is uppercase hex
                    // pairs joined by dashes, as BitConverter.ToString gives. Empty text still
                    // splits into one empty name, which gives one empty line.
                    var hashes = text.Split('\n').Select(f => File.Exists(f) ? BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(f))) : "");
                    client.Send(BitConverter.GetBytes((ushort)Headers.FileHash).Concat(Encoding.UTF8.GetBytes(string.Join("\n", hashes))).ToArray());
                    break;
                case Headers.Success:
                    // Port 11102 only starts listening at this point.
                    GameClient.Listen();
                    break;
                case Headers.Manipulated:
                case Headers.Banned:
                    MessageBox.Show(header == Headers.Banned ? "You are banned." : "Your game files have been manipulated.");
                    // MessageBox.Show is modal, so the exit waits until the user closes the
                    // message.
                    Application.Exit();
                    break;
            }
        }
    }
}
