using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using SerialPortUtility;

using ArduinoBluetoothAPI;
using TechTweaking.Bluetooth;

public class BluetoothConnect : MonoBehaviour
{
    /// <summary>
    /// Set by a frame starting with 10 in TraiteTrame and polled by WaitForDoneProcess to end its
    /// wait early.
    /// </summary>
    private bool AnswerBool;
    private static BluetoothConnect _instance;
    /// <summary>
    /// Set to 1 when no link is made or the plate gives no identification after two tries, and to 2
    /// when the plate's distributor byte differs from SettingsGlob.Distributor.
    /// </summary>
    public int errormessage;
    /// <summary>
    /// Side of the square grid that replaces the live map when an empty static frame arrives; Start
    /// sets it to 40.
    /// </summary>
    private int nbcaptlignematrice;
    /// <summary>
    /// Counter of decoded static maps; each map is stamped with it as indexCarto.
    /// </summary>
    public int nombreTramerecu;
    /// <summary>
    /// Counts frames whose length or position fails the check in Trame2CartoInfo.
    /// </summary>
    private int anomalieIntegriteTrame;
    /// <summary>
    /// Counts frames that TraiteTrame drops because their first byte is not a known command.
    /// </summary>
    private int anomalieSplitBuffer;
    /// <summary>
    /// Trace of connection steps, each entry starting with '|'; ConnectTbl restarts it.
    /// </summary>
    public string logdebug = "";

    private float fire_start_time;
    //liste des trames dynamique
    public List<CartoInfoData> DynamicFrameList = new List<CartoInfoData>();
    //buffer dynamique à partir des datas cumulées
    private List<byte> _bufferRecepDyn = new List<byte>();
    //buffer principal sur datas reçues en temps réel des capteurs
    private List<byte> DataInList = new List<byte>();

    /// <summary>
    /// Snapshot of a finished download, held for TraiteBuffDyn until the 18 reply gives the
    /// expected length.
    /// </summary>
    private List<byte> _bufferTmp;

    /// <summary>
    /// Pressure threshold: in Trame2CartoInfo a cell at or below it is stored as 0 and left out of
    /// the sums and the minimum.
    /// </summary>
    public byte SeuilMin = 20;

    private SerialPortUtility.SerialPortUtilityPro port;
    private BluetoothDevice device;
    private BluetoothHelper bluehelper;

    /// <summary>
    /// Set by StartDynamique; DownloadWork looks for the end of a download only while it is true.
    /// </summary>
    private bool _isDynamicType = false;
    /// <summary>
    /// Chooses where received bytes go: true sends them to _bufferRecepDyn through DownloadWork and
    /// stops Update from calling TraiteTrame; false appends them to DataInList.
    /// </summary>
    private bool _isDownloadingMode = false;
    /// <summary>
    /// Set to 5 by AskSellerTypeAndSize; only with 5 does a 10 reply copy distributor and plate
    /// type into settings.
    /// </summary>
    private int commande10Code;

    /// <summary>
    /// False from StartDynamique until TraiteBuffDyn ends, which sets it true even when parsing
    /// stopped on an exception.
    /// </summary>
    public bool DynamicFrameListReady;

    private uint _nbBytesWaited = 0;
    private bool readyToStartAcq;
    DateTime StartTime;
    private bool timeoutcheck = false;
    private bool timeoutstate = false;
    public GameObject leconnecteur;

    #region AWAKESINGLETON

    public static BluetoothConnect Instance
    {
        get
        {
            return _instance;
        }
        set
        {
            _instance = value;
        }
    }

    /// <summary>
    /// Keeps the first instance across scene loads; a later one destroys only its component, so its
    /// GameObject stays.
    /// </summary>
    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this);
        }
    }
    #endregion
    // Use this for initialization
    void Start()
    {
        // On other platforms PlateName keeps the value it already had.
        if (Application.platform == RuntimePlatform.Android)
        {
            debugnomos = "Android OS";
            PlateName = SettingsGlob.Instance.PlateName;
        }
        else if (Application.platform == RuntimePlatform.WindowsPlayer)
        {
            debugnomos = "Windows OS";
            PlateName = SettingsGlob.Instance.PlateName;
        }

        // Library 0 is SerialPortUtilityPro over Bluetooth SPP, 1 a BluetoothDevice polled in
        // Update, 2 a BluetoothHelper that pushes data through OnDataReceived. Only the selected
        // library's object is fetched or created, so port, device or bluehelper stays null for the
        // others.
        switch (SettingsGlob.Instance.BlueTooth_Lib)
        {
            case 0:  
                port = this.GetComponent<SerialPortUtilityPro>();
                port.enabled = true;
                port.BaudRate = 115200;  // dynamique 115200 bps
                port.DeviceName = PlateName;
                port.OpenMethod = SerialPortUtility.SerialPortUtilityPro.OpenSystem.BluetoothSSP;
                // Any listener already on the event is removed, so each read reaches only
                // Switchlibrairie.
                port.ReadCompleteEventObject.RemoveAllListeners();
                port.ReadCompleteEventObject.AddListener(Switchlibrairie);
                port.ReadProtocol = SerialPortUtility.SerialPortUtilityPro.MethodSystem.BinaryStreaming;
                Debug.Log(port.DeviceName);
                break;

            case 1:
                logdebug += "|creating ";
                device = new BluetoothDevice();
                device.Name = PlateName;                
                break;

            case 2:
                BluetoothHelper.BLE = false;  //use Bluetooth Classic
                bluehelper = BluetoothHelper.GetInstance(null);
                bluehelper.OnConnected += OnConnected;
                bluehelper.OnDataReceived += OnDataReceived;
                bluehelper.setFixedLengthBasedStream(1);
                break;
        }

        // A placeholder 40 x 40 map with one cell at 10 and val_max 1 is shown until real frames
        // arrive; val_max above 0 also makes the first empty static frame in TraiteTrame reset the
        // grid.
        nbcaptlignematrice = 40;
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[nbcaptlignematrice, nbcaptlignematrice];
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau[10, 10] = 10;
        CartoInfo.Instance.cartoInfoData.DernTrame_val_max = 1;

        DataInList = new List<byte>();
        nombreTramerecu = 1;
    }
    // Update is called once per frame
    void Update()
    {
        // The && stops before device when another library is selected, since device is only
        // created for library 1. Library 1 has no read event, so each frame polls it and feeds any
        // bytes into the same path as the other libraries.
        if (SettingsGlob.Instance.BlueTooth_Lib == 1 && device.IsReading)
        {

            byte[] m = device.read();
            if (m != null)
            {
                Switchlibrairie(m);
            }
        }

        // While downloading, bytes go to _bufferRecepDyn rather than DataInList, so frame parsing
        // waits. Contains(255) makes sure at least one terminator is present before TraiteTrame
        // runs.
        if (!_isDownloadingMode)
        {
            if (DataInList.Contains(255))
            {
                TraiteTrame();
            }
        }
    }

    private void OnApplicationPause()
    {
        // Any pause closes the link of the selected library.
        disconnect();
    }
    
    void OnConnected(BluetoothHelper helper)
    {
        // Only reached with library 2. Acquisition starts after a 4 s wait and skips the
        // identification step in TypePlateAndStart.
        bluehelper.StartListening();

        StartCoroutine(StartAcquisition(true));
    }
    
    void OnDataReceived(BluetoothHelper helper)
    {        
        Switchlibrairie(bluehelper.ReadBytes());
    }
    
    public void Switchlibrairie(object _data)
    {        
        // Takes object so it can serve as the SerialPortUtilityPro read listener. StartCoroutine
        // runs TraitOuDownload up to its first yield at once, so the bytes are stored during this
        // call.
        StartCoroutine(TraitOuDownload(_data));
    }

    public IEnumerator TraitOuDownload(System.Object data)
    {      
        // A payload that is not a byte[] becomes null here.
        byte[] dataloc = data as byte[];        
        if (_isDownloadingMode)
        {            
            DownloadWork(dataloc);                     
        }
        else
        {            
            stockData(dataloc);                                               
        }   
        yield return 0;
    }

    public void stockData(byte[] _buffer)
    {        
        DataInList.AddRange(_buffer);
    }

    private void TraiteBuffDyn(List<byte> _bufferRecepDynloc)
    {        
        int index = 0;
        int nbErr = 0;
        try
        {
            // Stops one byte short of the end, so a 15 in the last position is never taken as a
            // header.
            while (((index + 1) < _bufferRecepDynloc.Count))
            {
                if (_bufferRecepDynloc[index] == 15)
                {
                    // A header counts only at the start of the buffer or right after a 255
                    // terminator; a 15 anywhere else is counted in nbErr and skipped.
                    if (index == 0 || (index > 0 && _bufferRecepDynloc[index - 1] == 255))
                    {
                        //Debut begin
                        byte[] _trame_dyn = new byte[_bufferRecepDynloc[index + 2] + _bufferRecepDynloc[index + 5] * _bufferRecepDynloc[index + 6] + 1];
                        // Frame length is byte 2 plus rows (byte 5) times columns (byte 6) plus
                        // the terminator. With byte 2 = 7, 2 rows and 3 columns, that is 7 + 6 + 1
                        // = 14 bytes, so the byte at index + 13 must be 255. Reading past the
                        // buffer end throws and is caught below.
                        if (_bufferRecepDynloc[index + _trame_dyn.Length - 1] == 255)
                        {
                            _bufferRecepDynloc.CopyTo(index, _trame_dyn, 0, _trame_dyn.Length);
                            DynamicFrameList.Add(Trame2CartoInfo(_trame_dyn));
                            // The next frame starts right after the terminator, or after a
                            // spare 255.
                            index += _trame_dyn.Length;
                        }
                        else
                        {                            

                            // On a bad terminator the scan resumes after the next 255 at or after
                            // the header, where a new header may follow.
                            int indexFin = -1;
                            for (int j = index; j < _bufferRecepDynloc.Count; j++)
                            {
                                if (_bufferRecepDynloc[j] == 255)
                                {
                                    indexFin = j;
                                    break;
                                }
                            }

                            if (indexFin < 0)
                            {
                                // No 255 remains after the header, so the tail cannot hold a frame
                                // end and parsing stops.
                                break;
                            }
                            else
                            {
                                index = indexFin + 1;
                            }
                        }
                        //Debut end    
                    }
                    else
                    {
                        nbErr++;
                        index++;
                    }
                }
                else
                {
                    index++;
                }
            }
        }
        catch (Exception e)
        {
            // An index past the end, such as header bytes beyond the buffer, ends parsing here;
            // frames already added are still stored below.
            Debug.Log("erreur trait dyna :byte num:" + index +" sur buffer taille: "+ _bufferRecepDynloc.Count + e);
            lestatus = "erreur trait dyna :byte num:" + index + " sur buffer taille: " + _bufferRecepDynloc.Count + e;
        }
        Debug.Log("Frames traitées: " + DynamicFrameList.Count + "  Trames invalide: " + nbErr);
        lestatus = "Frames traitées: " + DynamicFrameList.Count + "  Trames invalide: " + nbErr;
        DynamicFrameListReady = true;
        DynBuildAnim.CreateUltimateFrame(DynamicFrameList);

        // The first download fills the left list and at once starts a second dynamic acquisition.
        // The second download fills the right list. Once the left list is non-empty, every later
        // download overwrites the right one. Either list stored is left to its foot: the next
        // acquisition works on a new one.
        if (CartoInfo.Instance.cartoInfoDataDynGauche.Count > 0)
        {
            CartoInfo.Instance.cartoInfoDataDynDroit = DynamicFrameList;
            DynamicFrameList = new List<CartoInfoData>();
        }
        else
        {
            CartoInfo.Instance.cartoInfoDataDynGauche = DynamicFrameList;
            DynamicFrameList = new List<CartoInfoData>();
            StartDynamique();
        }
    }

    /// <summary>
    /// Takes a copy of the download before clearing the receive buffer. The copy is parsed only
    /// when the plate's 18 reply, which carries the expected length, arrives through TraiteTrame.
    /// </summary>
    private void FinTelechargDynamique()
    {
        _isDownloadingMode = false;        
        timeoutcheck = false;
        _bufferTmp = new List<byte>(_bufferRecepDyn);
        _bufferRecepDyn.Clear();
        byte[] bufferToSend = new byte[] { 18, 255 };
        // Only the library 0 port is sent the 18 request. The snapshot is not reset after
        // TraiteBuffDyn, so any later 18 reply that passes the length check parses it again.
        if (SettingsGlob.Instance.BlueTooth_Lib == 0)
        {
            if (port.IsOpened())
            {
                port.Write(bufferToSend);
            }
        }       
    }

    private void DownloadWork(byte[] data)
    {
        // The end of a download is checked only at the buffer's end after each chunk, so three 255
        // bytes followed by more bytes in the same chunk do not end it.
        _bufferRecepDyn.AddRange(data);

        Debug.Log("download en cours");
        if (_isDynamicType)
        {
            StartTime = System.DateTime.Now;
            timeoutcheck = true;
            // Count > 3 keeps the three look-backs inside the buffer: a buffer ending in 7, 255,
            // 255, 255 calls FinTelechargDynamique.
            if (_bufferRecepDyn.Count > 3)
            {
                if (_bufferRecepDyn[_bufferRecepDyn.Count - 1] == 255 && _bufferRecepDyn[_bufferRecepDyn.Count - 2] == 255 && _bufferRecepDyn[_bufferRecepDyn.Count - 3] == 255)
                {
                    FinTelechargDynamique();
                }
            }
        }
    }
    public void ConnectAndStart()
    {
        switch (SettingsGlob.Instance.BlueTooth_Lib)
        {
            case 0:
                StartCoroutine(ConnectSpup());
                break;
            case 1:
                StartCoroutine(ConnectTbl());
                break;
            case 2:
                StartCoroutine(ConnectBluehelp());
                break;
            default:
                break;
        }
    }
    public IEnumerator ConnectSpup()
    {
        // waitstartaq becomes true only when this call opened the port, which gives
        // StartAcquisition a 4 s pause; an already connected port starts at once. The plate is not
        // identified on this path.
        bool waitstartaq = false;
        if (!port.IsConnected())
        {
            port.Open();
            waitstartaq = true;
        }

        // Checked in the same call right after Open; if the port is not connected yet,
        // errormessage becomes 1 and no acquisition starts.
        if (port.IsConnected())
        {
            StartCoroutine(StartAcquisition(waitstartaq));
        }
        else
        {
            errormessage = 1;
        }
        yield return 0;
    }

    public IEnumerator ConnectTbl()
    {        
        connectAndStartobject lob = new connectAndStartobject();
        lob.startAcqu = false;
        lob.Wait1connect = false;
        logdebug= "|0 ";
        if (!device.IsConnected)
        {
            logdebug += "|Try connect " + PlateName;
            // After connect the routine waits a fixed 4 s, then checks IsConnected once.
            device.connect(5, 1500);
            yield return new WaitForSeconds(4);
            // Wait1connect stays false, so TypePlateAndStart skips its own 4 s wait after the one
            // above.
            lob.Wait1connect = false;
        }

        if (device.IsConnected)
        {
            logdebug += "|connecté ";
            StartCoroutine(TypePlateAndStart(lob));
        }
        else
        {
            logdebug += "|non connectée";
            errormessage = 1;
        }            
        
        yield return 0;
    }

    public IEnumerator ConnectBluehelp()
    {
        bluehelper.setDeviceName(PlateName);

        // When not connected, Connect is called and nothing else happens here: acquisition begins
        // from OnConnected, without identification. Only an existing link goes through
        // TypePlateAndStart.
        if (!bluehelper.isConnected())
        {
            bluehelper.Connect();
        }
        else
        {
            connectAndStartobject lob = new connectAndStartobject();
            lob.startAcqu = false;
            lob.Wait1connect = false;
            StartCoroutine(TypePlateAndStart(lob));
        }
        yield return 0;
    }

    public IEnumerator TypePlateAndStart(System.Object obj)
    {
        // Without a connectAndStartobject the routine waits 4 s before asking.
        bool wait1connect = true;
        if (obj != null)
        {
            connectAndStartobject lob = obj as connectAndStartobject;
            wait1connect = lob.Wait1connect;
        }
        
        
        if (wait1connect)
            yield return new WaitForSeconds(4);

        bool rep = false;
        logdebug += "|askinfo ";
        // Process returns the running AskSellerTypeAndSize coroutine, so this yield resumes only
        // after it ends, with rep set by the callback.
        yield return Process(r => rep = r);
        yield return new WaitForSeconds(1f);

        if (rep)
        {
            Debug.Log("Plateforme identifiée: distri " + SettingsGlob.Instance.DistributorInPlate + " / plate type: " + SettingsGlob.Instance.PlateType);
            logdebug += "|Plateforme identifiée: distri " + SettingsGlob.Instance.DistributorInPlate + " / plate type: " + SettingsGlob.Instance.PlateType;
            // Acquisition starts only when the distributor byte read from the plate equals the
            // configured one.
            if (SettingsGlob.Instance.DistributorInPlate == SettingsGlob.Instance.Distributor)
            {                
                StartCoroutine(StartAcquisition(false));
            }
            else
            {
                errormessage = 2;
            }
            
        }
        else
        {
            Debug.Log("Plateforme non identifiée essai 1 !");
            logdebug += "|Plateforme non identifiée essai 1 !";
            // A second request is sent with no extra pause; two missed answers cost about 6 s of
            // waiting on top of the 1 s pause.
            yield return Process(r => rep = r);
            if (rep)
            {
                Debug.Log("Plateforme identifiée: distri " + SettingsGlob.Instance.Distributor + "/plate" + SettingsGlob.Instance.DistributorInPlate + "/ plate type: " + SettingsGlob.Instance.PlateType);
                logdebug += "|Plateforme identifiée: distri " + SettingsGlob.Instance.Distributor + "/plate" + SettingsGlob.Instance.DistributorInPlate + "/ plate type: " + SettingsGlob.Instance.PlateType;
                if (SettingsGlob.Instance.DistributorInPlate == SettingsGlob.Instance.Distributor)
                {                    
                    StartCoroutine(StartAcquisition(false));
                }
                else
                {
                    errormessage = 2;
                }
            }
            else
            {
                Debug.Log("Plateforme non identifiée essai 2 !");
                logdebug += "|Plateforme non identifiée essai 2 !";

                errormessage = 1;
            }
        }
    }

    //Identification plateform && type
    public IEnumerator AskSellerTypeAndSize(Action<bool> resultCB)
    {
        // Leaving download mode lets Update pass incoming bytes to TraiteTrame, the only place the
        // reply is read.
        _isDownloadingMode = false;
        // The identification request. The answer is a frame starting with 10 that sets AnswerBool
        // in TraiteTrame.
        byte[] bufferToSend = new byte[] { 10, 0x08, 8, 255 };
        // Cleared before sending, so a reply left over from an earlier request cannot end the
        // wait.
        AnswerBool = false;
        commande10Code = 5;

        switch (SettingsGlob.Instance.BlueTooth_Lib)
        {
            case 0:
                if (port.IsOpened())
                {
                    port.Write(bufferToSend);
                }
                break;

            case 1:
                if (device.IsConnected)
                {
                    logdebug += "|sendASK ";
                    device.send(bufferToSend);
                }
                break;

            case 2:
                if (bluehelper.isConnected())
                {
                    logdebug += "|connected=>ask";
                    bluehelper.SendData(bufferToSend);
                }
                else
                {
                    logdebug += "|lost conn?";
                }

                break;
        }

        // Waits until AnswerBool is set or 3 s pass. The callback then gets only whether an answer
        // came; the answer bytes are already in SettingsGlob.
        yield return WaitForDone(3);

        if (!AnswerBool)
        {
            logdebug += "|3s no answer";
            Debug.Log("Timeout reponse!");
        }
        else
        {
            Debug.Log("AutoEvent unlocked");
            logdebug += "|AutoEvent unlocked";
        }
        
        // callbacks
        if (resultCB != null)
        {
            Debug.Log(AnswerBool + " sent to callback");
            resultCB(AnswerBool);
        }
    }

    YieldInstruction Process(Action<bool> resultCB)
    {
        return StartCoroutine(AskSellerTypeAndSize(resultCB));
    }

    IEnumerator WaitForDoneProcess(float timeout)
    {
        while (!AnswerBool)
        {
            yield return null;   // wait...
            // timeout counts down by each frame's deltaTime, so the wait ends on the first frame
            // past it: 3 s at 60 frames per second is about 180 frames.
            timeout -= Time.deltaTime;
            if (timeout <= 0)
                break;
        }
    }

    YieldInstruction WaitForDone(float timeout)
    {
        return StartCoroutine(WaitForDoneProcess(timeout));
    }

    public IEnumerator StartAcquisition(bool wait1connect)
    {
        logdebug += "|0";
        // The live grid is reallocated at the map size, which drops the placeholder from Start;
        // counters and pending bytes restart for the new session.
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[CartoInfo.Instance.cartoInfoData.SizeX, CartoInfo.Instance.cartoInfoData.SizeY];
        anomalieIntegriteTrame = 0;
        anomalieSplitBuffer = 0;
        DataInList = new List<byte>();
        nombreTramerecu = 1;
        if (wait1connect)
            yield return new WaitForSeconds(4);
        logdebug += "|1";
        // Any AcquisitionMode other than these two exact strings sends no start command.
        if (SettingsGlob.Instance.AcquisitionMode == "Static")
        {
            logdebug += "|initstartstatic";
            StartStatic();
        }

        if (SettingsGlob.Instance.AcquisitionMode == "Dynamic")
        {            
            StartDynamique();
        }
        yield return 0;
    }

    public void StartStatic()
    {
        readyToStartAcq           = false;     
        nombreTramerecu           = 0;
        System.Random rnd         = new System.Random();
        // Start frame: command 20, then 15, three zero bytes, 1501 filler bytes and the terminator
        // at index 1506.
        byte[] bufferToSend       = new byte[1507];
        bufferToSend[0]           = 20;
        bufferToSend[1]           = 15;
        bufferToSend[2]           = 0;
        bufferToSend[3]           = 0;
        bufferToSend[4]           = 0;

        // Next(0, 254) returns 0 to 253, so the filler never contains 255 and the plate sees a
        // single terminator.
        for (int j = 5; j < 1506; j++)
            bufferToSend[j] = (byte)rnd.Next(0, 254);
    
        bufferToSend[1506] = 255;       
        
        switch (SettingsGlob.Instance.BlueTooth_Lib)
        {
            case 0:              
                if (port.IsOpened())
                {                    
                    port.Write(bufferToSend);
                    Debug.Log("start static ...");
                }
                break;

            case 1:                
                if (device.IsConnected)
                {                    
                    device.send(bufferToSend);
                    Debug.Log("start static ...");
                }
                break;

            case 2:               
                if (bluehelper.isConnected())
                {
                    logdebug += "|start static";
                    bluehelper.SendData(bufferToSend);
                    Debug.Log("start static ...");
                }
                break;
        }
    }
 
    public void StopStatic(bool _disconnect = false)
    {
        
        // Stop command 21 with its terminator, sent through whichever library is selected.
        byte[] bufferToSend = new byte[] { 21, 255 };

        switch (SettingsGlob.Instance.BlueTooth_Lib)
        {
            case 0:
                if (port != null && port.IsConnected())
                {                    
                    port.Write(bufferToSend);

                    if (_disconnect)
                    {
                        // Thread.Sleep blocks the calling thread for 4 s before the link is
                        // closed; when called from the main thread, no frame is drawn meanwhile.
                        System.Threading.Thread.Sleep(4000);
                        disconnect();
                    }
                }
                break;

            case 1:
                
                if (device.IsConnected)
                {                    
                    device.send(bufferToSend);
                    if (_disconnect)
                    {
                        System.Threading.Thread.Sleep(4000);
                        disconnect();
                    }
                }
                break;

            case 2:
               
                if (bluehelper.isConnected())
                {
                    bluehelper.SendData(bufferToSend);
                    if (_disconnect)
                    {
                        System.Threading.Thread.Sleep(4000);
                        disconnect();
                    }
                }
                break;
        }


        lestatus = "Stop static ...";
    }
    
    public void TraiteTrame()
    {
        // Positions of every 255 in the buffer; each 255 ends a frame.
        List<int> IndexByteDebTrameList = Enumerable.Range(0, DataInList.Count).Where(i => DataInList[i] == 255).ToList();

        // A frame is complete when there are two 255 bytes, or one that is the last byte. With
        // several complete frames only the newest, between the last two 255 bytes, is read; the
        // RemoveRange below drops the earlier ones.
        if (IndexByteDebTrameList.Count > 1 || DataInList[DataInList.Count - 1] == 255)
        {
            byte[] lestrames;
            if (IndexByteDebTrameList.Count > 1)
            {
                // Copies the bytes after the second-to-last 255 up to and including the last one:
                // for DataInList = 255, 10, 3, 0, 2, 255 the frame is 10, 3, 0, 2, 255.
                lestrames = new byte[IndexByteDebTrameList[IndexByteDebTrameList.Count - 1] - IndexByteDebTrameList[IndexByteDebTrameList.Count - 2]];
                Array.Copy(DataInList.ToArray(), IndexByteDebTrameList[IndexByteDebTrameList.Count - 2] + 1, lestrames, 0, lestrames.Length);
            }
            else
            {
                // With a single 255 at the end, the whole buffer is the frame. If the buffer holds
                // only the 255 kept from the last frame, the frame starts with 255 and the default
                // case clears the buffer.
                lestrames = new byte[DataInList.Count];
                Array.Copy(DataInList.ToArray(), 0, lestrames, 0, DataInList.Count);
            }

            // Byte 0 is the command code; codes 8, 9 and 19 are accepted without action.
            switch (lestrames[0])
            {
                case 8:
                    break;

                case 10:
                    // Byte 1 goes to DistributorInPlate and byte 3 to PlateType; any 10 frame ends
                    // the identification wait, whatever commande10Code holds.
                    if (commande10Code == 5) // identification
                    {
                        SettingsGlob.Instance.DistributorInPlate = lestrames[1];
                        SettingsGlob.Instance.PlateType = lestrames[3];
                    }
                    AnswerBool = true;
                    Debug.Log("identification recue!");
                    break;

                case 14:
                    // Removes the 3 bytes of the reply, or the 255 kept before it and its first two,
                    // which leaves what the common RemoveRange below would; its index is then stale.
                    DataInList.RemoveRange(0, 3);
                    return;

                case 15:
                    if (lestrames.Length >= 8)
                    {
                        // Zero rows or columns mean an empty map. The grid is cleared once, and
                        // setting val_max to 0 keeps later empty frames from allocating again.
                        if (lestrames[5] == 0 && lestrames[6] == 0)
                        {
                            if (CartoInfo.Instance.cartoInfoData.DernTrame_val_max > 0)
                            {
                                CartoInfo.Instance.cartoInfoData.DernTrame_val_max = 0;
                                CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[nbcaptlignematrice, nbcaptlignematrice];
                            }
                        }
                        else
                        {
                            try
                            {
                                // The decoded map replaces cartoInfoData rather than being copied
                                // into it; a frame that fails the checks still replaces it, with a
                                // blank map.
                                CartoInfo.Instance.cartoInfoData = Trame2CartoInfo(lestrames);
                                nombreTramerecu++;
                                CartoInfo.Instance.cartoInfoData.indexCarto = nombreTramerecu;
                            }
                            catch (System.Exception)
                            {
                                Debug.Log("erreur trait buff recoup");
                            }
                        }
                    }
                    break;

                case 18:  // fin telechargement
                    if (lestrames.Length >= 9 && _bufferTmp != null)
                    {
                        // Bytes 5 to 8 hold the expected download length, most significant byte
                        // first: 0, 0, 1, 44 gives 256 + 44 = 300.
                        uint _nbBytesWaited2 = (uint) (lestrames[5] << 24 | lestrames[6] << 16 | lestrames[7] << 8 | lestrames[8]);     //longueur trame dynamique
                        // The snapshot is parsed only when it holds at least that many bytes; a
                        // shorter one is left untouched.
                        if (_bufferTmp.Count >= _nbBytesWaited2)
                        {
                            if (_nbBytesWaited2 == 0) Debug.Log("ATTENTION!!  Nombre de byte attendu = 0");
                            TraiteBuffDyn(_bufferTmp);
                        }
                    }
                    break;

                case 20:    //20 
                    // Byte 1 equal to 0 marks an accepted start command. In Dynamic mode the bytes
                    // that follow are routed to DownloadWork instead of DataInList.
                    if (lestrames[1] == 0)
                    {
                        if (SettingsGlob.Instance.AcquisitionMode == "Dynamic")
                        {
                            _isDownloadingMode = true;
                            Debug.Log("Commande dynamique validée, attend marche");
                        }
                        else
                        {
                            _isDownloadingMode = false;
                            Debug.Log("Commande statique validée, attend marche");
                        }
                    }
                    break;

                case 9:
                    break;

                case 19:
                    break;

                default:
                    Debug.Log("pb split buffer" + anomalieSplitBuffer);
                    anomalieSplitBuffer++;
                    // Everything pending is dropped, including any partial frame after the last
                    // 255.
                    DataInList.Clear();
                    return;
            }

            // Everything before the last 255 is removed but the 255 itself stays, so it marks
            // where the next frame begins for the copy above.
            DataInList.RemoveRange(0, IndexByteDebTrameList[IndexByteDebTrameList.Count - 1]);

        }

    }

    private CartoInfoData Trame2CartoInfo(byte[] listeloc)
    {
        CartoInfoData cartoInfoDataloc = new CartoInfoData();
        cartoInfoDataloc.initCartoInfoData();
        // Frame layout read here: byte 3 is the first row, byte 4 the first column, byte 5 the row
        // count, byte 6 the column count, then the cells row by row from byte 7, then the
        // terminator.
        int DebutMatrice = 7;
        // Expected length: for 2 rows of 3 cells, 7 + 6 + 1 = 14.
        int FinTrame = 7 + listeloc[5] * listeloc[6] + 1;

        // The frame is decoded only if its length matches and the block fits inside the grid that
        // initCartoInfoData allocates from NbLigne and NbCol; otherwise the map stays all zero.
        if (listeloc.Length == FinTrame
            && listeloc[3] + listeloc[5] <= cartoInfoDataloc.DernTrame_Tableau.GetLength(0)
            && listeloc[4] + listeloc[6] <= cartoInfoDataloc.DernTrame_Tableau.GetLength(1))
        {
            int finligne = listeloc[3] + listeloc[5];        //Start ligne +nbligne
            int fincolonne = listeloc[4] + listeloc[6];
            byte valmax = 0;
            byte valMini = 254;
            cartoInfoDataloc.sommeD = 0;
            cartoInfoDataloc.sommeG = 0;
            int sommeX = 0;
            int sommeY = 0;
            int sommePression = 0;
            for (int ligne = listeloc[3]; ligne < finligne; ligne++)
            {
                for (int colonne = listeloc[4]; colonne < fincolonne; colonne++)
                {
                    // A cell above SeuilMin and not 255 is stored and counted; anything else is
                    // stored as 0.
                    if ((listeloc[DebutMatrice] > SeuilMin) & !(listeloc[DebutMatrice] == 255))
                    {
                        cartoInfoDataloc.DernTrame_Tableau[ligne, colonne] = listeloc[DebutMatrice];

                        // Weights use 1-based column and row numbers, so the centre of pressure
                        // runs from 1 to the grid size. Example: 30 at row 0, column 1 and 60 at
                        // row 2, column 3 give sommeX = 30*2 + 60*4 = 300 and sommePression = 90,
                        // so CopX is about 3.33, and CopY = (30*1 + 60*3) / 90 is about 2.33.
                        sommeX += listeloc[DebutMatrice] * (colonne + 1);
                        sommeY += listeloc[DebutMatrice] * (ligne + 1);
                        sommePression += listeloc[DebutMatrice];

                        // SizeX / 2 is integer division: with 40 columns, columns 0 to 19 count as
                        // left and 20 to 39 as right.
                        if (colonne < cartoInfoDataloc.SizeX / 2)
                        {
                            cartoInfoDataloc.sommeG += listeloc[DebutMatrice];
                        }
                        else
                        {
                            cartoInfoDataloc.sommeD += listeloc[DebutMatrice];
                        }

                    }
                    else
                    {
                        cartoInfoDataloc.DernTrame_Tableau[ligne, colonne] = 0;                        
                    }
                    // Max and min look at the value just stored, before the index moves on.
                    if ((listeloc[DebutMatrice] > valmax) & !(listeloc[DebutMatrice] == 255))
                    {
                        valmax = listeloc[DebutMatrice];
                    }
                    // The maximum also takes cells at or below the threshold, but the minimum only
                    // takes cells above it, so with no cell above SeuilMin val_min stays 254.
                    if ((listeloc[DebutMatrice] < valMini) & (listeloc[DebutMatrice] > SeuilMin))
                    {
                        valMini = listeloc[DebutMatrice];
                    }
                    DebutMatrice++;
                }
            }
            // If every pixel is at or below the threshold, sommePression is 0: there is no centre
            // of pressure, and both coordinates stay 0.
            if (sommePression > 0)
            {
                cartoInfoDataloc.CopX = (float)sommeX / sommePression;
                cartoInfoDataloc.CopY = (float)sommeY / sommePression;
            }
            cartoInfoDataloc.DernTrame_val_max = valmax;
            cartoInfoDataloc.DernTrame_val_min = valMini;
            if ((cartoInfoDataloc.sommeD + cartoInfoDataloc.sommeG) != 0)
            {
                // sommeD and sommeG are doubles, so the ratio is fractional: 300 on the right and
                // 100 on the left give 0.75 and 0.25.
                cartoInfoDataloc.DernTrame_meanDroit = (float)(cartoInfoDataloc.sommeD / (cartoInfoDataloc.sommeD + cartoInfoDataloc.sommeG));
                cartoInfoDataloc.DernTrame_meanGauche = (1 - cartoInfoDataloc.DernTrame_meanDroit);
            }
            else
            {
                cartoInfoDataloc.DernTrame_meanDroit = 0;
                cartoInfoDataloc.DernTrame_meanGauche = 0;
            }            
        }
        else
        {
            // On failure the blank map from initCartoInfoData is still returned, with every
            // derived value left at 0.
            Debug.Log("anomeli_trame " + anomalieIntegriteTrame);
            anomalieIntegriteTrame++;
        }
        return cartoInfoDataloc;
    }
          

    public void disconnect()
    {
        // Closes only the link of the selected library; a null object is skipped.
        switch (SettingsGlob.Instance.BlueTooth_Lib)
        {
            case 0:                
                if (port != null)
                {
                    port.Close();
                }
                break;

            case 1:                
                if (device != null)
                {
                    device.close();
                }                
                break;

            case 2:
                if (bluehelper != null)
                {
                    bluehelper.Disconnect();
                }
                break;
        }
        lestatus = "DisConnected!";
    }

    public void StopSwitch()
    {        
        // Sends the stop command and keeps the link open.
        StopStatic(false);
    }

    public void StartDynamique()
    {
        readyToStartAcq = false;
        // sensplate and freq_ech are fixed at 2 and 100, so the frame sent always starts 20, 100,
        // 1, 0, 200. With side 1, byte 4 would equal the rate; otherwise it is twice the rate.
        int sensplate = 2;
        int freq_ech = 100;     //80 Hz ou 100Hz
        DynamicFrameList.Clear();
        DynamicFrameListReady = false;
        System.Random rnd = new System.Random();
                
        // The receive buffer is cleared and download mode is off here; the plate's 20
        // acknowledgement, read by TraiteTrame, is what turns download mode on.
        _bufferRecepDyn.Clear();
        _isDynamicType = true;
        _isDownloadingMode = false;

        byte[] bufferToSend = new byte[1507];
        bufferToSend[0] = 20;
        bufferToSend[2] = 1;    //dyna type
        if (sensplate == 1)     //left
        {
            if (freq_ech == 80)
            {
                bufferToSend[1] = 80;
                bufferToSend[3] = 0;  //dyna off periode
                bufferToSend[4] = 80; //dyna on periode
            }
            else if (freq_ech == 100)
            {
                bufferToSend[1] = 100;
                bufferToSend[3] = 0;  //dyna off periode
                bufferToSend[4] = 100; //dyna on periode
            }
        } 
        else
        {
            if (freq_ech == 80)
            {
                bufferToSend[1] = 80;
                bufferToSend[3] = 0;  //dyna off periode
                bufferToSend[4] = 160; //dyna on periode
            }
            else if (freq_ech == 100)
            {
                bufferToSend[1] = 100;
                bufferToSend[3] = 0;  //dyna off periode
                bufferToSend[4] = 200; //dyna on periode
            }
        }
        
        // Filler is 0 to 253, never 255, so index 1506 holds the only terminator.
        for (int j = 5; j < 1506; j++)
            bufferToSend[j] = (byte)rnd.Next(0, 254);

        bufferToSend[1506] = 255;
        // Only library 0 sends this command.
        if (SettingsGlob.Instance.BlueTooth_Lib == 0)
        {
            if (port.IsOpened())
            {                
                port.Write(bufferToSend);
                lestatus = "Start Dynamic ...";
                Debug.Log("Start Dynamic...");
            }
        }
    }
        
    /// <summary>
    /// Last status text, set by parsing, stop and disconnect.
    /// </summary>
    string lestatus = "";
    string debugnomos = "";
    /// <summary>
    /// Device name given to the selected library; Start replaces it from settings on Android and
    /// the Windows player.
    /// </summary>
    public string PlateName = "";

    /// <summary>
    /// Passed as object to TypePlateAndStart; only Wait1connect is read there.
    /// </summary>
    private class connectAndStartobject
    {
        public bool startAcqu;
        public bool Wait1connect;
    }
}
