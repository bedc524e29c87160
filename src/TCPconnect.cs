/*
 * Talks to a pressure plate over one of two transports chosen by SettingsGlob.Instance.Wifi_Lib.
 * At 0 it uses a SerialPortUtilityPro component in TCP client mode, opened in Start, whose read
 * events call Switchlibrairie. At 1 it uses a plain TcpClient whose asynchronous reads are queued
 * on the socket thread and passed to Switchlibrairie from Update. Switchlibrairie sends bytes
 * either to the command parser, which splits them at 255 bytes and dispatches on each reply's
 * first byte, or, during a download, to a buffer that is parsed whole once the announced size has
 * arrived. ConnectAndStart connects, asks for the plate's type and size, and only then starts
 * static or dynamic acquisition. Trame2CartoInfo turns pressure frames into CartoInfoData, which
 * is stored in CartoInfo.
 */
using SerialPortUtility;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class TCPconnect : MonoBehaviour
{
    static TCPconnect _instance;



    #region Public Members
    private string ip = "192.168.40.40";
    private readonly int port = 5001;
    public int offsetbuffer;
    public byte[] lebuffer = new byte[100000];
    public NetworkStream theStream;
    public TcpClient client = new TcpClient();
    public List<byte> trameactuelle = new List<byte>();
    /// <summary>
    /// Bytes of the reply being assembled by TraiteTrameCommande. It persists between reads, so a
    /// reply split over two reads is joined, and it is emptied at each 255 terminator.
    /// </summary>
    private List<byte> liste = new List<byte>();
    /// <summary>
    /// Whether static acquisition was started, as tracked by StartAcquisition's serial-library path
    /// and by connecterbut's start/stop toggle.
    /// </summary>
    private bool envoiencours;

    private AsyncCallback MyCallBack;
    // Reads of the raw TCP path, taken on the socket's thread and parsed on the main thread.
    private readonly ConcurrentQueue<byte[]> lecturesRecues = new ConcurrentQueue<byte[]>();
    /// <summary>
    /// Each stored non-empty pressure frame takes the current count as its indexCarto; the count
    /// also rises for empty frames.
    /// </summary>
    public int nombreTramerecu = 0;
    /// <summary>
    /// Threshold for pressure values: cells at or below it are stored as 0, and dynamic frames
    /// whose maximum is not above it are dropped.
    /// </summary>
    public byte SeuilMin = 20;
    /// <summary>
    /// Set to 5 by AskSellerTypeAndSize; only then does a 0x0a reply update the plate settings.
    /// </summary>
    private int commande10Code;
    /// <summary>
    /// 0 until ConnectWifi fails: 1 when the plate gave no info reply, 2 when its distributor code
    /// differs from the app's.
    /// </summary>
    public int errormessage = 0;
    /// <summary>
    /// Set by StartDynamic. A 0x12 reply starts a download, and DownloadWork finishes one, only
    /// while it is true.
    /// </summary>
    private bool _isDynamicType;

    #endregion Public Members


    #region Private Members
    /// <summary>
    /// While true, every read goes to DownloadWork instead of the command parser.
    /// </summary>
    private bool _isDownloadingMode;
    List<byte> _bufferRecepDyn = new List<byte>();
    private int anomalie;
    public bool DynamicFrameListReady = false;
    public List<CartoInfoData> DynamicFrameList = new List<CartoInfoData>();
    private string textdebug = "";


    #endregion Private Members
    /// <summary>
    /// Set when a 0x0a reply has been parsed; AskSellerTypeAndSize clears it before asking and then
    /// waits on it.
    /// </summary>
    bool AnswerBool;


    SerialPortUtilityPro portConnect;

    /// <summary>
    /// Byte count announced by the plate's 0x12 reply; the download is complete once the buffer
    /// holds at least this many.
    /// </summary>
    uint _nbBytesWaited;

    SettingsGlob lessettings;
    #region Public Properties

    public static TCPconnect Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }


    #endregion Public Properties
    public GameObject leconnecteur;

    public static string typePlate = "Tplate40";
    public Text StatusText;
    /// <summary>
    /// The first instance survives scene loads. A later one removes only this component and leaves
    /// its GameObject in place.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(this);
        }


    }
    // Start is called before the first frame update
    void Start()
    {
        // The plate's address, from the settings; the plate's own address when none is set.
        ip = PlayerPrefs.GetString("PlateIP", ip);

        // A 40 by 40 map with one cell of 10 and a maximum of 1 gives CartoInfo data before the
        // plate has reported its real size.
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[40, 40];
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau[10, 10] = 10;
        CartoInfo.Instance.cartoInfoData.DernTrame_val_max = 1;
        nombreTramerecu++;

        if (SettingsGlob.Instance.Wifi_Lib == 0)
        {
            portConnect = GetComponent<SerialPortUtilityPro>();
            portConnect.OpenMethod = SerialPortUtilityPro.OpenSystem.TCPSerialEmulatorClient;
            portConnect.IPAddress = ip;
            portConnect.Port = port.ToString();
            // Listeners are removed first so the handler is attached only once.
            portConnect.ReadCompleteEventObject.RemoveAllListeners();
            portConnect.ReadCompleteEventObject.AddListener(Switchlibrairie);
            portConnect.ReadProtocol = SerialPortUtilityPro.MethodSystem.BinaryStreaming;
            portConnect.Open();
            UnityEngine.Debug.Log("Connect...!");
        }
    }
    // Update is called once per frame
    void Update()
    {
        // Drains, on the main thread, every read that DataReceived queued, so parsing and the
        // writes to CartoInfo and SettingsGlob happen there.
        while (lecturesRecues.TryDequeue(out byte[] lecture))
        {
            Switchlibrairie(lecture);
        }
    }

    #region Public Methods

    public void ConnectAndStart()
    {
        // Both dynamic lists are emptied, so the next dynamic capture fills the left list first
        // (see TraiteBuffDyn).
        CartoInfo.Instance.cartoInfoDataDynGauche.Clear();
        CartoInfo.Instance.cartoInfoDataDynDroit.Clear();
        StartCoroutine(ConnectWifi());
    }

    public IEnumerator ConnectWifi()
    {
        bool rep = false;
        if (SettingsGlob.Instance.Wifi_Lib == 1)
        {
            if (!client.Connected)
            {
                // The coroutine connects synchronously in its first step; the info request follows
                // after a one-second wait.
                StartCoroutine(connecterWifiGen());
                yield return new WaitForSeconds(1f);
            }
            else
            {
                Debug.Log("already connected");
            }
        }
        Debug.Log("ask info");
        // Yielding on the returned Coroutine suspends this one until the request and its wait of
        // up to 3 seconds are over and the callback has stored the answer in rep.
        yield return Process(
            (bool r) =>
            {
                rep = r;
            }
        );
        if (rep)
        {
            // The map is resized to the row and column counts just read from the plate's 0x0a
            // reply.
            CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[SettingsGlob.Instance.NbLigne, SettingsGlob.Instance.NbCol];
            CartoInfo.Instance.cartoInfoData.DernTrame_val_max = 1;
            Debug.Log("info ok, nbligne:" + SettingsGlob.Instance.NbLigne.ToString() + " nbcol:" + SettingsGlob.Instance.NbCol.ToString());
            if (SettingsGlob.Instance.DistributorInPlate == SettingsGlob.Instance.Distributor)
            {
                Debug.Log("start acquisition");
                StartAcquisition();
            }
            else
            {
                errormessage = 2;
                Debug.Log("Inplate:" + SettingsGlob.Instance.DistributorInPlate.ToString() + " in App:" + SettingsGlob.Instance.Distributor.ToString());
            }
        }
        else
        {
            errormessage = 1;
        }
    }

    public IEnumerator AskSellerTypeAndSize(System.Action<bool> resultCB)
    {
        _isDownloadingMode = false;

        // AnswerBool is cleared before the request goes out, so only a new 0x0a reply can end the
        // wait.
        AnswerBool = false;
        byte[] request = { 0x0a, 0x08, 0x16, 0xff };
        commande10Code = 5;
        if (SettingsGlob.Instance.Wifi_Lib == 1)
        {
            if (client.Connected)
            {
                Debug.Log("ask info wifigeneric");
                var _stream = new BinaryWriter(theStream);

                _stream.Write(request);
                _stream.Flush();
            }
        }
        else
        {
            if (portConnect.IsConnected())
            {
                Debug.Log("ask info wifispup");
                portConnect.Write(request);
            }
        }
        // Waits until AnswerBool is set or 3 seconds pass. When the selected transport is not
        // connected nothing is sent, so the wait runs to its timeout and false is reported.
        yield return WaitForDone(3f);

        if (!AnswerBool)
        {
            Debug.Log("Timeout reponse!");
        }
        else
        {
            Debug.Log("AutoEvent unlocked");
        }
        // "return" the result through the callback
        if (resultCB != null)
        {
            Debug.Log(AnswerBool.ToString() + " sent to callback");
            resultCB(AnswerBool);
        }

    }


    UnityEngine.YieldInstruction Process(System.Action<bool> resultCB)
    {
        return StartCoroutine(AskSellerTypeAndSize(resultCB));
    }

    /// <summary>
    /// Checks AnswerBool once per frame and subtracts each frame's duration from the timeout; at 60
    /// frames per second, a 3-second timeout lasts about 180 frames.
    /// </summary>
    IEnumerator WaitForDoneProcess(float timeout)
    {
        while (!AnswerBool)
        {
            yield return null;
            timeout -= Time.deltaTime;

            if (timeout <= 0f)
            {
                break;
            }
        }
    }

    UnityEngine.YieldInstruction WaitForDone(float timeout)
    {
        return StartCoroutine(WaitForDoneProcess(timeout));
    }

    /// <summary>
    /// On the raw TCP path nothing is sent unless the client is connected; on the other path the
    /// static result is kept in envoiencours. An AcquisitionMode other than Static or Dynamic sends
    /// nothing.
    /// </summary>
    public void StartAcquisition()
    {
        if (SettingsGlob.Instance.Wifi_Lib == 1)
        {
            if (client.Connected)
            {
                if (SettingsGlob.Instance.AcquisitionMode == "Static")
                {
                    Debug.Log("start static");
                    start_static();//quand on start, on attend tout de suite des donnees, rien a faire
                }
                if (SettingsGlob.Instance.AcquisitionMode == "Dynamic")
                {
                    Debug.Log("start dynamic");
                    StartDynamic();//quand on start, on attend tout de suite des donnees, rien a faire
                }
            }
        }
        else
        {
            if (SettingsGlob.Instance.AcquisitionMode == "Static")
            {
                envoiencours = start_static();//quand on start, on attend tout de suite des donnees, rien a faire
            }
            if (SettingsGlob.Instance.AcquisitionMode == "Dynamic")
            {
                StartDynamic();//quand on start, on attend tout de suite des donnees, rien a faire
            }

        }

    }

    public IEnumerator connecterWifiGen()
    {
        if (!client.Connected)
        {


            Debug.Log("Try connect");
            // A closed client cannot connect again, so each attempt takes a new one.
            client.Close();
            // TcpClient.Connect blocks the current frame until it connects or throws.
            client = new TcpClient();
            client.Connect(ip, port);
            if (client.Connected)
            {
                Debug.Log("Connecté!");
                theStream = client.GetStream();
                MyCallBack = new AsyncCallback(DataReceived);
                // Starts the read loop. DataReceived calls BeginRead again after each read, so
                // this one call keeps reading until the plate closes the connection or a read
                // fails.
                theStream.BeginRead(lebuffer, offsetbuffer, lebuffer.Length, MyCallBack, null);
            }
        }
        yield return 0;
    }

    /// <summary>
    /// Closes whichever transport Wifi_Lib selects, if it is connected.
    /// </summary>
    public void Deconnecter()
    {
        if (SettingsGlob.Instance.Wifi_Lib == 1)
        {
            if (client.Connected)
            {
                client.Close();
            }
        }
        else
        {
            if (portConnect.IsConnected())
            {
                portConnect.Close();
            }

        }
    }

    /// <summary>
    /// Resets the dynamic state and then sends the dynamic start command; the plate's 0x12 reply
    /// later triggers the download handled in TraiteTrameCommande. Any exception is caught and
    /// ignored.
    /// </summary>
    public void StartDynamic()
    {
        try
        {
            byte[] toSend = null;
            DynamicFrameListReady = false;
            DynamicFrameList = new List<CartoInfoData>();
            _bufferRecepDyn.Clear();

            var a = 100;
            if (a == 80)
                toSend = new byte[] { 0x0e, 0x00, 0x09, 0x89, 0x68, 0x08, 0x01, 0x00, 0xa0, 0x02, 0xff };
            else if (a == 100)
                toSend = new byte[] { 0x0e, 0x00, 0x07, 0xa1, 0x20, 0x08, 0x01, 0x00, 0xc8, 0x02, 0xff };
            else if (a == 200)
                toSend = new byte[] { 0x0e, 0x00, 0x03, 0xd0, 0x90, 0x08, 0x01, 0x01, 0x90, 0x02, 0xff };
            else if (a == 300)
                toSend = new byte[] { 0x0e, 0x00, 0x02, 0x8b, 0x0b, 0x08, 0x01, 0x02, 0x58, 0x01, 0xff };

            _isDynamicType = true;
            _isDownloadingMode = false;
            if (SettingsGlob.Instance.Wifi_Lib == 1)
            {
                if (!client.Connected)
                {
                    StartCoroutine(connecterWifiGen());
                    Thread.Sleep(4000);
                }
                if (client.Connected)
                {
                    var _stream = new BinaryWriter(theStream);

                    if (toSend != null)
                    {
                        _stream.Write(toSend);
                        _stream.Flush();
                    }

                    Debug.Log("start dynamique envoyé tcpgeneric!");
                }

            }
            else
            {
                if (portConnect.IsOpened())
                {
                    portConnect.Write(toSend);
                    Debug.Log("start dynamique envoyé spup!");
                }
            }
        }
        catch
        {
        }
    }

    public void GetPlateSize()
    {
        StatusText.text = "Ask plate size ...";
        Debug.Log("Ask plate size ...");

        _isDownloadingMode = false;
        byte[] getPlateSizeRequest = { 0x0e, 0x00, 0x26, 0x25, 0xA0, 0x00, 0x00, 0x00, 0x00, 0x02, 0xff };
    }

    /// <summary>
    /// Returns true once the start command is written. The raw TCP path has no connection check: a
    /// missing stream makes the writer throw, the catch ignores it, and false is returned.
    /// </summary>
    public bool start_static()
    {
        bool sendcommand = false;
        try
        {
            Debug.Log("start static ...");

            byte[] start_request = { 0x0e, 0x00, 0x26, 0x25, 0xA0, 0x00, 0x00, 0x00, 0x00, 0x02, 0xff };
            if (SettingsGlob.Instance.Wifi_Lib == 1)
            {
                var _stream = new BinaryWriter(theStream);

                _stream.Write(start_request);
                _stream.Flush();
                sendcommand = true;
            }
            else
            {
                if (portConnect.IsConnected())
                {
                    portConnect.Write(start_request);
                    sendcommand = true;
                }
            }
            Debug.Log("start envoyé!");
        }
        catch
        {
        }
        return sendcommand;
    }

    /// <summary>
    /// Parameterless form that stops without disconnecting.
    /// </summary>
    public void stop_static2()
    {
        stop_static(false);
    }

    /// <summary>
    /// Sends the stop command and closes the connection afterwards when deco is true. Only the raw
    /// TCP path sets the returned flag.
    /// </summary>
    public bool stop_static(bool deco = false)
    {
        bool sendcommand = false;
        byte[] request = { 0x0e, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x01, 0xff };

        try
        {
            if (SettingsGlob.Instance.Wifi_Lib == 1)
            {
                var _stream = new BinaryWriter(theStream);

                _stream.Write(request);
                _stream.Flush();
                Debug.Log("stop envoyé!");
                sendcommand = true;
            }
            else
            {
                portConnect.Write(request);

            }
            if (deco)
            {
                Deconnecter();
            }
        }
        catch
        {
        }
        return sendcommand;
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Runs on a socket callback thread, not Unity's main thread. Copies only the bytes received
    /// for Update to parse, then starts the next read; the plate closing the connection closes the
    /// client, and any exception ends the read loop quietly.
    /// </summary>
    private void DataReceived(IAsyncResult result)
    {
        try
        {
            int endread = theStream.EndRead(result);
            if (endread == 0)
            {
                client.Close();
                return;
            }
            // The read is copied because the next BeginRead reuses lebuffer and could overwrite it
            // before Update parses the queued bytes.
            byte[] b = new byte[endread];
            Array.Copy(lebuffer, b, endread);
            lecturesRecues.Enqueue(b);
            theStream.BeginRead(lebuffer, offsetbuffer, lebuffer.Length, MyCallBack, null);
        }
        catch
        {
        }
    }

    /// <summary>
    /// Common entry point for both transports. The mode is checked once per read, so bytes that
    /// follow a 0x12 reply in the same read still go to the command parser.
    /// </summary>
    public void Switchlibrairie(object data)
    {
        byte[] buffereference = data as byte[];

        if (_isDownloadingMode)
        {
            DownloadWork(buffereference);
            return;
        }

        TraiteTrameCommande(buffereference);
    }

    /// <summary>
    /// Scans the downloaded buffer for frames. Each starts with 0x0f; its length is byte 2 plus
    /// rows times columns (bytes 5 and 6) plus one, and it must end with 255. For example, byte 2 =
    /// 7 with 3 rows and 4 columns gives 20 bytes, with the 255 at offset 19. Frames whose maximum
    /// is above SeuilMin are kept. The list then goes to the left capture if that one is empty,
    /// otherwise to the right.
    /// </summary>
    private void TraiteBuffDyn()
    {
        int i = 0;

        byte[] trame = new byte[1];

        DynamicFrameList = new List<CartoInfoData>();

        try
        {
            // Stops when fewer than eight bytes remain from i.
            while (i + 7 < _bufferRecepDyn.Count)
            {
                if (_bufferRecepDyn[i] == 0x0f)
                {
                    trame = new byte[_bufferRecepDyn[i + 2] + (_bufferRecepDyn[i + 5] * _bufferRecepDyn[i + 6]) + 1];

                    if (i + trame.Length - 1 < _bufferRecepDyn.Count)
                    {
                        if (_bufferRecepDyn[i + trame.Length - 1] == 255)
                        {

                            _bufferRecepDyn.CopyTo(i, trame, 0, trame.Length);
                            CartoInfoData tempcarto = Trame2CartoInfo(trame);
                            if (tempcarto.DernTrame_val_max > SeuilMin)
                                DynamicFrameList.Add(tempcarto);
                            else
                                Debug.Log("trame de 0");

                            // The next frame starts right after this one's end, or after a
                            // spare byte.
                            i = i + trame.Length;
                        }
                        else //echec, passe a la prochaine fin de trame ou stop si plus de fin trames
                        {
                            int posNextfin = -1;
                            for (int j = i; j < _bufferRecepDyn.Count; j++)
                            {
                                if (_bufferRecepDyn[j] == 255)
                                {
                                    posNextfin = j;
                                    break;

                                }
                            }
                            if (posNextfin < 0) break;
                            else i = posNextfin + 1;
                        }
                    }
                    else
                    {
                        // A frame that would run past the buffer's end is not parsed; the scan
                        // moves on by one byte.
                        i++;
                    }
                }
                else
                {
                    i++;
                }
            }
        }
        catch (Exception)
        {
            // Parsing stops at the first exception, and the frames found so far are still stored
            // below.
            Debug.Log("erreur index:" + _bufferRecepDyn[i + 1].ToString() + "|" + _bufferRecepDyn[i + 2].ToString() + "|" + _bufferRecepDyn[i + 3].ToString() + "|" + _bufferRecepDyn[i + 4].ToString() + "|" + _bufferRecepDyn[i + 5].ToString() + "|" + _bufferRecepDyn[i + 6].ToString() + "|" + _bufferRecepDyn[i + 7].ToString());

        }


        Debug.Log("Frames traitées: " + DynamicFrameList.Count.ToString());


        DynamicFrameListReady = true;
        if (CartoInfo.Instance.cartoInfoDataDynGauche.Count == 0)
        {
            DynBuildAnim.RedresseListeCarto(DynamicFrameList);//inverse la liste si c'est pas dans le bon sens, et nettoie les debuts/fins inutiles
            DynBuildAnim.CreateUltimateFrame(DynamicFrameList);
            CartoInfo.Instance.cartoInfoDataDynGauche = DynamicFrameList;
        }
        else
        {
            DynBuildAnim.RedresseListeCarto(DynamicFrameList);//inverse la liste si c'est pas dans le bon sens, et nettoie les debuts/fins inutiles
            DynBuildAnim.CreateUltimateFrame(DynamicFrameList);
            CartoInfo.Instance.cartoInfoDataDynDroit = DynamicFrameList;
        }
    }

    /// <summary>
    /// Adds each read to the download buffer. Only when a dynamic download holds at least
    /// _nbBytesWaited bytes does it leave download mode and parse; without _isDynamicType the bytes
    /// keep accumulating and download mode stays on.
    /// </summary>
    private void DownloadWork(byte[] data)
    {
        _bufferRecepDyn.AddRange(data);
        Debug.Log("download en cours");
        if (_isDynamicType && _bufferRecepDyn.Count >= _nbBytesWaited)//On attend que les datas soient totalement tranferees
        {
            Debug.Log("download fini " + _bufferRecepDyn.Count.ToString() + "/" + _nbBytesWaited.ToString());
            _isDownloadingMode = false;
            TraiteBuffDyn();//On traite l'incomming buffer qui a recu toutes les donnees en mode telechargement
            textdebug = "Dynamique recue en entier";

        }

    }

    /// <summary>
    /// Appends bytes to liste until a 255 byte arrives. It then dispatches on the reply's first
    /// byte when the reply holds at least 3 bytes, and clears liste either way.
    /// </summary>
    private void TraiteTrameCommande(object _buffer)//Ne permet pas de recevoir la liste vectoriel cf procedure dédiée
    {
        byte[] buffer = _buffer as byte[];

        foreach (byte carac in buffer)
        {
            liste.Add(carac);
            if (carac == 255)//Détéction d'un char de fin de trame
            {
                if (liste.Count >= 3)
                {
                    switch (liste[0])
                    {
                        case 0x0013:
                            break;
                        case 0x08:
                            liste.Clear();
                            break;
                        case 0x09:
                            liste.Clear();
                            break;
                        case 0x0a:
                            if (commande10Code == 5)
                            {
                                // A reply of 22 bytes or fewer is ignored without setting
                                // AnswerBool, so the request's wait runs to its timeout.
                                if (liste.Count <= 22) break;
                                SettingsGlob.Instance.DistributorInPlate = liste[1];
                                SettingsGlob.Instance.PlateType = liste[3];
                                SettingsGlob.Instance.NbLigne = liste[21];
                                SettingsGlob.Instance.NbCol = liste[22];
                            }

                            AnswerBool = true;
                            break;
                        case 0x0e:
                            liste.RemoveRange(0, 3);//On supprime les 3 premieres cases (0x0e,0x00 et size de la trame)
                            break;
                        case 0x0f:
                            if (liste.Count < 8) break;
                            if (liste[5] == 0x00 && liste[6] == 0x00)
                            {   //Trame vide. Pas de pression. On remet tout à zero
                                if (CartoInfo.Instance.cartoInfoData.DernTrame_val_max > 0)//il faut forcement un valeur suppérieur a 0 dans la carto pour développer le shoe.
                                {
                                    // The map is reset only once per run of empty frames, because
                                    // the maximum is 0 after the first one.
                                    CartoInfo.Instance.cartoInfoData.DernTrame_val_max = 0;
                                    CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[SettingsGlob.Instance.NbLigne, SettingsGlob.Instance.NbCol];
                                }
                            }
                            else
                            {
                                // Each frame replaces the stored data with a new object, so
                                // anything holding the previous one keeps that frame.
                                CartoInfo.Instance.cartoInfoData = Trame2CartoInfo(liste.ToArray());//Tableau de valeur de pression
                                CartoInfo.Instance.cartoInfoData.indexCarto = nombreTramerecu;

                            }
                            nombreTramerecu++;
                            break;
                        case 0x12:
                            Debug.Log("commande 18 recue");

                            if (liste.Count < 9) break;
                            // Expected download size as a big-endian 32-bit value at bytes 5 to 8
                            // of the reply.
                            _nbBytesWaited = (uint)liste[5] << 24 | (uint)liste[6] << 16 | (uint)liste[7] << 8 | (uint)liste[8];
                            // For example, bytes 00 00 01 F4 announce 500 bytes. Only a dynamic
                            // capture switches to download mode and asks for the data with 0x10
                            // 0xff.
                            if (_isDynamicType)
                            {
                                _isDownloadingMode = true;
                                byte[] downloadRequest = { 0x10, 0xff };
                                if (SettingsGlob.Instance.Wifi_Lib == 0)
                                {
                                    portConnect.Write(downloadRequest);
                                    Debug.Log("telechargement demande");
                                }
                                else
                                {
                                    var _stream = new BinaryWriter(theStream);
                                    _stream.Write(downloadRequest);
                                    _stream.Flush();
                                }
                            }
                            break;
                        case 0x15:
                            break;
                        case 0x16:
                            break;

                        default:
                            break;

                    }

                }
                liste.Clear();
            }

        }
    }

    /// <summary>
    /// Bytes 3 and 4 give the first row and column, and bytes 5 and 6 give the row and column
    /// counts. One value per cell follows, row by row from byte 7, then the terminator. The frame
    /// must be exactly 8 + rows times columns bytes long and must fit within the map; otherwise
    /// freshly initialised data is returned and anomalie rises. Every call also clears liste.
    /// </summary>
    private CartoInfoData Trame2CartoInfo(byte[] listeloc)
    {
        CartoInfoData lareturn = new CartoInfoData();//Initalisation
        lareturn.initCartoInfoData();
        int indexloc = 7;
        int finloop = 7 + (listeloc[5] * listeloc[6]) + 1;//1ere adresse amin, taille semelle, + le char de fin doit etre un 255, sinon c pas bon
        if (listeloc.Length == finloop
            && listeloc[3] + listeloc[5] <= lareturn.DernTrame_Tableau.GetLength(0)
            && listeloc[4] + listeloc[6] <= lareturn.DernTrame_Tableau.GetLength(1))
        {
            int contrmaxX = listeloc[3] + listeloc[5];//Position ligne commence + nb ligne
            int contrmaxY = listeloc[4] + listeloc[6];//Position col commence + nb col
            byte fbyte = 0;
            byte mbyte = 254;
            lareturn.sommeD = 0;
            lareturn.sommeG = 0;
            long cX = 0;
            long cY = 0;
            int tot = 0;
            for (int i = listeloc[3]; i < contrmaxX; i++)//Parcourt des matrices X
            {
                for (int j = listeloc[4]; j < contrmaxY; j++)//Parcourt des matrices Y
                {
                    if (listeloc[indexloc] > SeuilMin & !(listeloc[indexloc] == 255))
                    {
                        lareturn.DernTrame_Tableau[i, j] = (listeloc[indexloc]);
                        // The centre of pressure weights each value by its 1-based column for X
                        // and its 1-based row for Y. For example, 30 at row 0 column 0 and 50 at
                        // row 0 column 2 give cX = 30 + 150 = 180 and tot = 80, so CopX = 2.25 and
                        // CopY = 1.
                        cX += listeloc[indexloc] * (j + 1);
                        cY += listeloc[indexloc] * (i + 1);
                        tot += listeloc[indexloc];
                        // Columns below half of SizeX add to the left sum; the others add to the
                        // right.
                        if (j < lareturn.SizeX / 2)
                            lareturn.sommeG += listeloc[indexloc];
                        else
                            lareturn.sommeD += listeloc[indexloc];
                    }
                    else
                    {
                        lareturn.DernTrame_Tableau[i, j] = 0;
                    }

                    // The max and min look at the value just stored, before the index moves on.
                    if (listeloc[indexloc] > fbyte & !(listeloc[indexloc] == 255))
                        fbyte = listeloc[indexloc];
                    if (listeloc[indexloc] < mbyte & listeloc[indexloc] > SeuilMin)
                        mbyte = listeloc[indexloc];
                    indexloc += 1;
                }
            }
            // With no value above the threshold there is no centre of pressure, and it stays 0.
            if (tot > 0)
            {
                lareturn.CopX = (float)cX / tot;
                lareturn.CopY = (float)cY / tot;
            }
            // The maximum counts every value except 255, including those at or below SeuilMin. The
            // minimum counts only values above SeuilMin and stays 254 when there are none.
            lareturn.DernTrame_val_max = fbyte;
            lareturn.DernTrame_val_min = mbyte;
            // Right and left shares of the total; both are 0 when no cell passed the threshold.
            if (lareturn.sommeD + lareturn.sommeG != 0)
            {
                lareturn.DernTrame_meanDroit = (float)(lareturn.sommeD / (lareturn.sommeD + lareturn.sommeG));
                lareturn.DernTrame_meanGauche = 1f - lareturn.DernTrame_meanDroit;
            }
            else
            {
                lareturn.DernTrame_meanDroit = 0f;
                lareturn.DernTrame_meanGauche = 0f;
            }
        }
        else
        {
            anomalie += 1;
        }


        liste.Clear();
        return lareturn;
    }
    /// <summary>
    /// Button handler for the raw TCP client. A click while disconnected only connects; later
    /// clicks alternate between starting and stopping static acquisition. The object named Button
    /// then gets a red highlight while acquisition runs and a green one otherwise.
    /// </summary>
    public void connecterbut()
    {
        Debug.Log("clic!");
        if (!client.Connected)
        {
            StartCoroutine(connecterWifiGen());
            return;
        }
        else
        {

            if (!envoiencours)
            {
                envoiencours = start_static();
            }
            else
            {
                // envoiencours is cleared only when the stop was sent, so after a failed stop the
                // next click tries to stop again.
                if (stop_static(false))
                {
                    envoiencours = false;
                }
            }

        }
        GameObject lebutton = GameObject.Find("Button");
        ColorBlock unecouleur = lebutton.GetComponent<Button>().colors;
        if (envoiencours)
        {
            unecouleur.highlightedColor = Color.red;
        }
        else
        {
            unecouleur.highlightedColor = Color.green;
        }
        lebutton.GetComponent<Button>().colors = unecouleur;
    }
    #endregion Private Methods
}
