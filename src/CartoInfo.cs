/*
 * Keeps one shared CartoInfo that holds the live pressure map and the left and right dynamic
 * recordings filled by BluetoothConnect; CartoInfoData holds one map with its derived values.
 */
using System.Collections.Generic;
using UnityEngine;

public class CartoInfo : MonoBehaviour
{
    public CartoInfoData cartoInfoData;
    public List<CartoInfoData> cartoInfoDataDynGauche;
    public List<CartoInfoData> cartoInfoDataDynDroit;

    #region  AWAKESINGLETON
    /// <summary>
    /// Replaces the live map with one whose grid stays null until initCartoInfoData runs.
    /// </summary>
    public void Init()
    {
        cartoInfoData = new CartoInfoData();
    }

    private static CartoInfo _instance;

    public static CartoInfo Instance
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

    void Awake()
    {
        // The first instance survives scene loads. Its live map gets no grid here;
        // BluetoothConnect.Start allocates one.
        if (Instance == null)
        {
            Instance = this;
            cartoInfoData = new CartoInfoData();
            cartoInfoDataDynGauche = new List<CartoInfoData>();
            cartoInfoDataDynDroit = new List<CartoInfoData>();
            DontDestroyOnLoad(this);
        }
        else
        {
            // A duplicate fills its own fields and then removes only its component; the shared
            // instance is unchanged.
            cartoInfoData = new CartoInfoData();
            cartoInfoData.initCartoInfoData();
            cartoInfoDataDynGauche = new List<CartoInfoData>();
            cartoInfoDataDynDroit = new List<CartoInfoData>();
            Destroy(this);
        }
    }

    #endregion
    // Use this for initialization
    void Start()
    {
    }
}

/// <summary>
/// One pressure map with its derived values. The grid is indexed [row, column], SizeY rows of SizeX
/// columns.
/// </summary>
public class CartoInfoData
{
    public byte[,] DernTrame_Tableau;
    public byte DernTrame_val_max;
    public byte DernTrame_val_min;
    public float DernTrame_meanGauche;
    public float DernTrame_meanDroit;
    public double sommeG;
    public double sommeD;
    public int nbcapteurG;
    public int nbcapteurD;
    public float CopX;
    public float CopY;
    /// <summary>
    /// Stays at 40 until initCartoInfoData loads NbCol and NbLigne from settings.
    /// </summary>
    public byte SizeX = 40;
    public byte SizeY = 40;
    public int indexCarto;
    public void initCartoInfoData()
    {
        this.SizeX = SettingsGlob.Instance.NbCol;
        this.SizeY = SettingsGlob.Instance.NbLigne;
        // Rows come first: the grid is [NbLigne, NbCol].
        this.DernTrame_Tableau = new byte[this.SizeY, this.SizeX];
    }
}
