// Stand-in for the game's servers, which are not rebuilt here. mono Server.exe <folder> [banned]
// 127.0.0.1:11100 checks the launcher's files against <folder>; 127.0.0.1:11101 echoes.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using FS_CLIENT.Networking;

class Server
{
    static void Main(string[] args)
    {
        new Thread(() => Serve(11101, Echo)).Start();
        Serve(11100, s => Check(s, args[0], args.Length > 1 && args[1] == "banned"));
    }

    static void Serve(int port, Action<Socket> handle)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            var socket = listener.AcceptSocket();
            new Thread(() => handle(socket)).Start();
        }
    }

    static void Echo(Socket socket)
    {
        var buffer = new byte[1024];
        int n;
        while ((n = socket.Receive(buffer)) > 0)
            socket.Send(buffer, n, SocketFlags.None);
    }

    static void Check(Socket socket, string folder, bool banned)
    {
        if (banned)
        {
            socket.Send(Packet(Headers.Banned, ""));
            return;
        }
        var files = Directory.GetFiles(folder);
        socket.Send(Packet(Headers.FileList, string.Join("\n", files.Select(Path.GetFileName))));
        var buffer = new byte[65536];
        int n = socket.Receive(buffer);
        var md5 = MD5.Create();
        var hashes = Packet(Headers.FileHash, string.Join("\n", files.Select(f => BitConverter.ToString(md5.ComputeHash(File.ReadAllBytes(f))))));
        socket.Send(Packet(buffer.Take(n).SequenceEqual(hashes) ? Headers.Success : Headers.Manipulated, ""));
    }

    static byte[] Packet(Headers header, string text)
    {
        return BitConverter.GetBytes((ushort)header).Concat(Encoding.UTF8.GetBytes(text)).ToArray();
    }
}
