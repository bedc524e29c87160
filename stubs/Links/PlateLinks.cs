// Stand-ins for the outside libraries that the kiosk reaches its plate through: SerialPortUtilityPro
// (serial over Bluetooth SSP or a TCP serial emulator), the two Bluetooth libraries (ArduinoBluetoothAPI,
// TechTweaking.Bluetooth) and the USB plate's library (Mclink_wrapper). There is no radio and no USB
// plate here: each opens TCP on loopback to the stand-in plate of stubs/Plate (Bluetooth serial
// protocol on 127.0.0.1:5002, Wi-Fi protocol on 127.0.0.1:5001), with the members that src calls.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;

namespace UnityStandIn
{
    /// <summary>One TCP connection to the stand-in plate; received bytes are queued or handed on.</summary>
    public sealed class PlateLink
    {
        public static string Host = "127.0.0.1";
        public static int WifiPort = 5001, BluetoothPort = 5002;

        readonly TcpClient client = new TcpClient();
        public readonly ConcurrentQueue<byte> received = new ConcurrentQueue<byte>();
        public Action<byte[]> onData;

        /// <summary>Null when nothing answers on the port.</summary>
        public static PlateLink Open(string host, int port, Action<byte[]> onData = null)
        {
            var link = new PlateLink { onData = onData };
            try { link.client.Connect(host, port); }
            catch (SocketException) { return null; }
            new Thread(link.ReadLoop) { IsBackground = true }.Start();
            return link;
        }

        public bool Connected => client.Connected;

        void ReadLoop()
        {
            var buffer = new byte[65536];
            try
            {
                int n;
                while ((n = client.GetStream().Read(buffer, 0, buffer.Length)) > 0)
                {
                    var chunk = new byte[n];
                    Array.Copy(buffer, chunk, n);
                    if (onData != null) onData(chunk);
                    else foreach (byte b in chunk) received.Enqueue(b);
                }
            }
            catch (Exception) { }
            client.Close();
        }

        public void Send(byte[] data)
        {
            try { client.GetStream().Write(data, 0, data.Length); }
            catch (Exception e) { Debug.Log("plate link: " + e.Message); }
        }

        public byte[] Take(int max = int.MaxValue)
        {
            var list = new List<byte>();
            while (list.Count < max && received.TryDequeue(out byte b)) list.Add(b);
            return list.Count > 0 ? list.ToArray() : null;
        }

        public void Close() => client.Close();
    }
}

namespace SerialPortUtility
{
    using UnityStandIn;

    /// <summary>Opens when Open returns; received bytes go to ReadCompleteEventObject from Update.</summary>
    public class SerialPortUtilityPro : MonoBehaviour
    {
        public enum OpenSystem { USB, PCI, BluetoothSSP, TCPSerialEmulatorClient }
        public enum MethodSystem { Streaming, BinaryStreaming }

        public OpenSystem OpenMethod;
        public MethodSystem ReadProtocol;
        public string IPAddress = "", Port = "", DeviceName = "";
        public int BaudRate;
        public UnityEvent<object> ReadCompleteEventObject = new UnityEvent<object>();
        PlateLink link;

        public void Open()
        {
            link = OpenMethod == OpenSystem.TCPSerialEmulatorClient
                ? PlateLink.Open(IPAddress, int.Parse(Port))
                : PlateLink.Open(PlateLink.Host, PlateLink.BluetoothPort);
        }
        public void Close() { link?.Close(); link = null; }
        public bool IsConnected() => link != null && link.Connected;
        public bool IsOpened() => IsConnected();
        public void Write(byte[] data) => link?.Send(data);

        void Update()
        {
            byte[] data = link?.Take();
            if (data != null) ReadCompleteEventObject.Invoke(data);
        }
    }
}

namespace TechTweaking.Bluetooth
{
    using UnityStandIn;

    public class BluetoothDevice
    {
        PlateLink link;
        public string Name { get; set; }
        public bool IsConnected => link != null && link.Connected;
        public bool IsReading => IsConnected;
        public void connect(int attempts, int time) => link = PlateLink.Open(PlateLink.Host, PlateLink.BluetoothPort);
        public byte[] read() => link?.Take();
        public void send(byte[] data) => link?.Send(data);
        public void close() { link?.Close(); link = null; }
    }
}

namespace ArduinoBluetoothAPI
{
    using UnityStandIn;

    /// <summary>Raises its events on the main loop, through a persistent object of its own.</summary>
    public class BluetoothHelper
    {
        public delegate void OnEventHandler(BluetoothHelper helper);
        public event OnEventHandler OnConnected, OnDataReceived;
        public static bool BLE;
        PlateLink link;
        int fixedLength = 1;
        bool listening;

        class Pump : MonoBehaviour
        {
            internal BluetoothHelper helper;
            void Update()
            {
                while (helper.listening && helper.link != null && helper.link.received.Count >= helper.fixedLength)
                    helper.OnDataReceived?.Invoke(helper);
            }
        }

        public static BluetoothHelper GetInstance(string deviceName)
        {
            var helper = new BluetoothHelper();
            var go = new GameObject("BluetoothHelper");
            UnityEngine.Object.DontDestroyOnLoad(go);
            go.AddComponent<Pump>().helper = helper;
            return helper;
        }

        public void setFixedLengthBasedStream(int length) => fixedLength = length;
        public void setDeviceName(string name) { }
        public bool isConnected() => link != null && link.Connected;
        public void Connect()
        {
            link = PlateLink.Open(PlateLink.Host, PlateLink.BluetoothPort);
            if (link != null) OnConnected?.Invoke(this);
        }
        public void StartListening() => listening = true;
        public byte[] ReadBytes() => link?.Take(fixedLength);
        public void SendData(byte[] data) => link?.Send(data);
        public void Disconnect() { link?.Close(); link = null; listening = false; }
    }
}

namespace Mclink_wrapper
{
    using UnityStandIn;

    /// <summary>
    /// The USB plate's library, over the stand-in plate's Wi-Fi port: the newest map of the static
    /// stream is kept and copied out by mcReadPodo.
    /// </summary>
    public static class MediCapteursDllImport
    {
        static PlateLink link;
        static readonly List<byte> pending = new List<byte>();
        static byte[,] newest;
        static int rows, cols;
        static readonly AutoResetEvent answered = new AutoResetEvent(false);

        public static int mcGetParameter(int code) => 0;
        public static int mcSetParameter(int code, int value) => 0;

        /// <summary>0 when the plate answers its identification, negative when none does.</summary>
        public static int mcInitialization(string guid, int a, int b)
        {
            mcRelease();
            link = PlateLink.Open(PlateLink.Host, PlateLink.WifiPort, Received);
            if (link == null) return -1;
            link.Send(new byte[] { 0x0a, 0x08, 0x16, 0xff });
            return answered.WaitOne(3000) ? 0 : -2;
        }

        public static int mcStartAcqContinue(int n)
        {
            if (link == null) return -1;
            link.Send(new byte[] { 0x0e, 0x00, 0x26, 0x25, 0xa0, 0x00, 0x00, 0x00, 0x00, 0x02, 0xff });
            return 0;
        }

        /// <summary>Copies the newest map, row by row, into the 40 x 40 buffer; negative while none.</summary>
        public static int mcReadPodo(byte[] buffer)
        {
            var map = newest;
            if (map == null) return -1;
            Array.Clear(buffer, 0, buffer.Length);
            for (int r = 0; r < Math.Min(rows, 40); r++)
                for (int c = 0; c < Math.Min(cols, 40); c++) buffer[r * 40 + c] = map[r, c];
            return 0;
        }

        public static int mcStopAcqContinue()
        {
            link?.Send(new byte[] { 0x0e, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0xff });
            return 0;
        }

        public static int mcRelease()
        {
            link?.Close();
            link = null;
            newest = null;
            lock (pending) pending.Clear();
            return 0;
        }

        static void Received(byte[] data)
        {
            lock (pending)
            {
                foreach (byte b in data)
                {
                    pending.Add(b);
                    if (b != 0xff) continue;
                    var msg = pending.ToArray();
                    pending.Clear();
                    if (msg[0] == 0x0a && msg.Length >= 24) { rows = msg[21]; cols = msg[22]; answered.Set(); }
                    else if (msg[0] == 0x0f && msg.Length >= 8 && msg.Length == 8 + msg[5] * msg[6]) newest = Window(msg);
                }
            }
        }

        static byte[,] Window(byte[] frame)
        {
            var map = new byte[rows, cols];
            int at = 7;
            for (int r = frame[3]; r < frame[3] + frame[5]; r++)
                for (int c = frame[4]; c < frame[4] + frame[6]; c++) map[r, c] = frame[at++];
            return map;
        }
    }
}

/// <summary>
/// Stand-in for the camera path asset: PlayPath(seconds) goes through its waypoints in that time,
/// GetCurrentWayPoint says which one it has reached, StopPath goes back to the first.
/// </summary>
public class CPC_CameraPath : MonoBehaviour
{
    public int waypoints = 3;
    /// <summary>When above 0, the path plays in that time from Start.</summary>
    public float playOnStart;
    bool playing;
    float startedAt, duration;
    int current;

    public void PlayPath(float time) { playing = true; startedAt = Time.time; duration = time; current = 0; }
    public void StopPath() { playing = false; current = 0; }
    public bool IsPlaying() => playing;
    public int GetCurrentWayPoint() => current;

    void Start()
    {
        if (playOnStart > 0) PlayPath(playOnStart);
    }

    void Update()
    {
        if (!playing) return;
        float done = (Time.time - startedAt) / duration;
        current = Math.Min((int)(done * (waypoints - 1)), waypoints - 1);
        if (done >= 1) playing = false;
    }
}
