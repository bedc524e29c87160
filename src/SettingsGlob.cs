/*
 * Scene-persistent singleton for app-wide settings: demo mode, radio type and libraries, plate
 * name, scene order and the grid size other code reads. Awake keeps the first instance, resets the
 * scene index and initializes resources and CartoInfo. Start then reads stored preferences.
 * Setting PlateType also derives DimCap.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.iOS;
using UnityEngine.Rendering;

using System.Xml.Serialization;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


/// <summary>
///     Global application settings.
/// </summary>
public class SettingsGlob : MonoBehaviour
{
    private bool forceInitParam = true;

    private static SettingsGlob _instance;
    public Color32 CouleurActive = new Color32(15, 132, 231, 255);
    public Color32 CouleurInactive = new Color32(255, 255, 255, 255);

    /// <summary>
    /// Non-generic IDictionary views over string-to-string maps, so callers cast keys and values.
    /// </summary>
    public IDictionary TextTable = new Dictionary<string, string>();

    public IDictionary ImagesTable = new Dictionary<string, string>();

    [HideInInspector]
    public string AcquisitionMode = "Static";
    [HideInInspector]
    public bool DemoMode = true;

    // les radiotype ne sont pas tous codé 
    // Android :  USB est prév mais pas codé/ non utilisé
    public int[] sceneOrder;
    [HideInInspector]
    public int nbScenes;
    private int _curSceneIndex;
    [HideInInspector]
    public string gDataPath;

    /// <summary>
    /// Values for RadioType.
    /// </summary>
    public const byte BLUETOOTH = 0;
    public const byte WIFI = 1;
    public const byte RECUPDATAGLOBAL = 2;
    public const byte USB = 3;

    public const string STATIC = "Static";
    public const string DYNAMIC = "Dynamic";


    public struct BlueLib
    {
        public const byte BLUESPUP = 0;
        public const byte BLUETBL = 1;
        public const byte BLUEPLUGARDUINO = 2;
    }

    public struct WifLib
    {
        public const byte WIFISPUP = 0;
        public const byte WIFIGENERIC = 1;
    }

    /// <summary>
    /// Restored from PlayerPrefs in Start; a missing key reads as 0, which is BLUETOOTH.
    /// </summary>
    [HideInInspector]
    public byte RadioType;
    [HideInInspector]
    public byte BlueTooth_Lib;
    [HideInInspector]
    public byte Wifi_Lib = WifLib.WIFIGENERIC;


    /// <summary>
    /// Field initializer: it takes whatever SaveData.Instance holds at the moment this component is
    /// created.
    /// </summary>
    [HideInInspector]
    public SaveData DataPatient = SaveData.Instance;
    [HideInInspector]
    public string PlateName = "";

    public static SettingsGlob Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }
    public void InitSingleton()
    {
    }

    void Awake() {
        if (Instance == null)
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);

        }
        else
        {
            Destroy(this);
        }
        // Runs in both branches, so a duplicate still calls manageRes.initResources, resets the
        // surviving instance's scene index to 0 and initializes CartoInfo.
        manageRes.initResources();   
        if (forceInitParam)
        {
            Debug.Log("init cartoinfo par awake settingglob");
            SettingsGlob.Instance.curSceneIndex = 0;
            if (CartoInfo.Instance != null)
            {
            CartoInfo.Instance.Init();
            }
        }

    }
    void Start()
    {
        Debug.Log("start settingglob");
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        PlateName = PlayerPrefs.GetString("PlateName");
        int imode = PlayerPrefs.GetInt("DemoMode");
        Debug.Log("demo in playerpref = " + imode);
        // PlayerPrefs.GetInt returns 0 for a missing key, so a fresh install starts in demo mode;
        // any nonzero stored value selects live mode.
        if (imode ==0)
        {
            DemoMode = true;
        }else
        {
            DemoMode = false;
        }
        RadioType = (byte) PlayerPrefs.GetInt("RadioType");
        // Both library choices are fixed here on every start rather than read from preferences.
        BlueTooth_Lib = BlueLib.BLUESPUP;
        Wifi_Lib = WifLib.WIFIGENERIC;
    }

    public int curSceneIndex
    {
        get { return _curSceneIndex; }
        set
        {
            _curSceneIndex = value;
        }
    }
    public int Distributor { get; set; }
    public string DistriGUID { get; set; }
    public string DistPWD { get; set; }
    public bool DistCustomValid { get; set; }
    public byte DistributorInPlate { get; set; }
    /// <summary>
    /// Default grid of 40 by 40; the dynamic demo loader changes both sides to 48.
    /// </summary>
    private byte _nbLigne = 40;
    private byte _nbCol = 40;
    public byte NbLigne
    {
        get { return _nbLigne; }
        set { _nbLigne = value; }
    }
    public byte NbCol
    {
        get { return _nbCol; }
        set { _nbCol = value; }
    }
    public double DimCap { get; set; }
    private byte _plateType;
    public byte PlateType
    {
        get { return _plateType; }
        set
        {
            _plateType = value;
            // 0x0F gives DimCap 0.80 and 0x13 gives 1.00; any other value leaves DimCap as it was.
            switch (_plateType)
            {
                case 0x0F:
                    DimCap = 0.80;
                    break;
                case 0x13:
                    DimCap = 1.00;
                    break;
            }
        }
    }
}
