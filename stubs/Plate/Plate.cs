// Stand-in for the foot plate, a device: it listens on loopback only, the Wi-Fi protocol on
// 127.0.0.1:5001 and the Bluetooth serial protocol on 127.0.0.1:5002, as src/TCPconnect.cs,
// src/BluetoothConnect.cs and src/UsbMclibConnect.cs define them, and is pressed with the maps of a
// file (a line a row, values split by ';', a blank line between two maps).
//   dotnet run --project stubs/Plate -- MAPS_FILE --distributor N --type N
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class StandInPlate : IDisposable
{
    readonly List<byte[,]> maps;
    readonly byte distributor, type;
    readonly List<TcpListener> listeners = new List<TcpListener>();
    readonly List<TcpClient> clients = new List<TcpClient>();
    volatile bool closed;

    public StandInPlate(List<byte[,]> maps, byte distributor, byte type)
    {
        this.maps = maps;
        this.distributor = distributor;
        this.type = type;
    }

    int Rows => maps[0].GetLength(0);
    int Cols => maps[0].GetLength(1);

    public static List<byte[,]> ReadMaps(string text)
    {
        var maps = new List<byte[,]>();
        foreach (var block in text.Replace("\r", "").Split("\n\n", StringSplitOptions.RemoveEmptyEntries))
        {
            var rows = block.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.Split(';').Select(byte.Parse).ToArray()).ToArray();
            var map = new byte[rows.Length, rows[0].Length];
            for (int r = 0; r < rows.Length; r++) for (int c = 0; c < rows[r].Length; c++) map[r, c] = rows[r][c];
            maps.Add(map);
        }
        return maps;
    }

    public void Start(int wifiPort = 5001, int bluetoothPort = 5002)
    {
        Listen(wifiPort, Wifi);
        Listen(bluetoothPort, Bluetooth);
    }

    void Listen(int port, Action<Link, byte[]> handler)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        listeners.Add(listener);
        new Thread(() =>
        {
            try
            {
                while (!closed)
                {
                    var client = listener.AcceptTcpClient();
                    lock (clients) clients.Add(client);
                    var link = new Link(client);
                    new Thread(() => link.Serve(handler)) { IsBackground = true }.Start();
                }
            }
            catch (Exception) { }
        }) { IsBackground = true }.Start();
    }

    public void Dispose()
    {
        closed = true;
        foreach (var l in listeners) l.Stop();
        lock (clients) foreach (var c in clients) c.Close();
    }

    /// <summary>One connection: reads ff-ended messages; a recording runs on a thread of its own.</summary>
    sealed class Link
    {
        readonly TcpClient client;
        readonly object sendLock = new object();
        public int session;
        public readonly AutoResetEvent downloadAsked = new AutoResetEvent(false);
        public byte[] download;
        public Link(TcpClient client) { this.client = client; }

        public void Serve(Action<Link, byte[]> handler)
        {
            var message = new List<byte>();
            var buffer = new byte[4096];
            try
            {
                int n;
                while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                    for (int i = 0; i < n; i++)
                    {
                        message.Add(buffer[i]);
                        if (buffer[i] != 0xff) continue;
                        handler(this, message.ToArray());
                        message.Clear();
                    }
            }
            catch (Exception) { }
            Interlocked.Increment(ref session);
            client.Close();
        }

        public bool Send(params byte[] data)
        {
            try { lock (sendLock) client.GetStream().Write(data, 0, data.Length); return true; }
            catch (Exception) { return false; }
        }

        /// <summary>Runs the recording, ended by the next command or the connection's end.</summary>
        public void Record(Action<Func<bool>> recording)
        {
            int mine = Interlocked.Increment(ref session);
            new Thread(() => recording(() => session == mine)) { IsBackground = true }.Start();
        }
    }

    /// <summary>The map as a frame around its pressed cells, or the empty frame.</summary>
    public static byte[] Frame(byte[,] map)
    {
        var pressed = Enumerable.Range(0, map.GetLength(0)).SelectMany(r => Enumerable.Range(0, map.GetLength(1)).Select(c => (r, c))).Where(p => map[p.r, p.c] > 0).ToList();
        if (pressed.Count == 0) return new byte[] { 0x0f, 0x00, 0x07, 0, 0, 0, 0, 0xff };
        int r0 = pressed.Min(p => p.r), r1 = pressed.Max(p => p.r), c0 = pressed.Min(p => p.c), c1 = pressed.Max(p => p.c);
        var frame = new List<byte> { 0x0f, 0xb1, 0x07, (byte)r0, (byte)c0, (byte)(r1 - r0 + 1), (byte)(c1 - c0 + 1) };
        for (int r = r0; r <= r1; r++) for (int c = c0; c <= c1; c++) frame.Add(Math.Min(map[r, c], (byte)254));
        frame.Add(0xff);
        return frame.ToArray();
    }

    /// <summary>Every frame followed by a spare ff, the tail given, and one more spare ff while the length holds an ff.</summary>
    byte[] Download(params byte[] tail)
    {
        var bytes = maps.SelectMany(m => Frame(m).Append((byte)0xff)).Concat(tail).ToList();
        while (Length(bytes.Count).Contains((byte)0xff)) bytes.Add(0xff);
        return bytes.ToArray();
    }

    static byte[] Length(int n) => new byte[] { (byte)(n >> 24), (byte)(n >> 16), (byte)(n >> 8), (byte)n };

    static byte[] LengthMessage(int n) => new byte[] { 0x12, 0, 0, 0, 0 }.Concat(Length(n)).Append((byte)0xff).ToArray();

    void Stream(Link link, Func<bool> current)
    {
        for (int i = 0; current() && link.Send(Frame(maps[i % maps.Count])); i++) Thread.Sleep(66);
    }

    void Wifi(Link link, byte[] m)
    {
        if (m[0] == 0x0a)
        {
            var reply = new byte[24];
            reply[0] = 0x0a; reply[1] = distributor; reply[3] = type;
            reply[21] = (byte)Rows; reply[22] = (byte)Cols; reply[23] = 0xff;
            link.Send(reply);
        }
        else if (m[0] == 0x0e && m.Length >= 11 && m[9] == 0x01) Interlocked.Increment(ref link.session);
        else if (m[0] == 0x0e && m.Length >= 11 && m[2] == 0x26) link.Record(current => Stream(link, current));
        else if (m[0] == 0x0e && m.Length >= 11) link.Record(current =>
        {
            Thread.Sleep(1500);
            var download = Download();
            if (!current() || !link.Send(LengthMessage(download.Length))) return;
            if (link.downloadAsked.WaitOne(5000) && current()) link.Send(download);
        });
        else if (m[0] == 0x10) link.downloadAsked.Set();
    }

    void Bluetooth(Link link, byte[] m)
    {
        if (m[0] == 0x0a) link.Send(0x0a, distributor, 0x00, type, 0xff);
        else if (m[0] == 0x15) Interlocked.Increment(ref link.session);
        else if (m[0] == 0x12 && link.download != null) link.Send(LengthMessage(link.download.Length));
        else if (m[0] == 0x14 && m.Length >= 3)
        {
            link.Send(0x14, 0x00, 0xff);
            if (m[2] == 0) link.Record(current => Stream(link, current));
            else link.Record(current =>
            {
                Thread.Sleep(1500);
                link.download = Download(0xff);
                if (current()) link.Send(link.download);
            });
        }
    }

    public static int Main(string[] args)
    {
        int At(string flag) => Array.IndexOf(args, flag) is int i && i >= 0 && i + 1 < args.Length ? i + 1 : -1;
        if (args.Length == 0 || At("--distributor") < 0 || At("--type") < 0)
        {
            Console.Error.WriteLine("usage: MAPS_FILE --distributor N --type N");
            return 2;
        }
        var plate = new StandInPlate(ReadMaps(File.ReadAllText(args[0])), byte.Parse(args[At("--distributor")]), byte.Parse(args[At("--type")]));
        plate.Start();
        Console.WriteLine("plate listening on 127.0.0.1:5001 (Wi-Fi) and 127.0.0.1:5002 (Bluetooth)");
        Thread.Sleep(Timeout.Infinite);
        return 0;
    }
}
