/*
 * Scene-persistent singleton holding the patient's entries, body parameters and archived pressure
 * frames. Awake keeps the first instance alive across scene loads and removes the component from
 * later copies. Other scripts write to it through Instance. The gender choice sets height and
 * weight, the dynamic archive stores lists by reference, and the static archive copies a frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class SaveData : MonoBehaviour
{

    private static SaveData _instance;
    [HideInInspector]
    public int sexe;
    public string ChoixNom;
    public string ChoixPrenom;
    public string ChoixAge;
    public string ChoixSexe2;
    public string ChoixAdresse_mail;
    public string ChoixAdresse_postale;
    public string ChoixCode_postal;
    public string ChoixCommune;
    public byte trame;
    public byte valmaxmatrice;
    public bool DynamicFrameListReady = false;
    public int nombreTramerecu = 0;

    public static SaveData Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    void Awake()
    {
        // Destroy(this) removes only this component, leaving its GameObject in place.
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

    [HideInInspector]
    public string accord = "";
    [HideInInspector]
    public string nom = "";
    [HideInInspector]
    public string prenom = "";
    [HideInInspector]
    public string age = "";
    [HideInInspector]
    public string sexe2 = "";
    [HideInInspector]
    public string adresse_mail = "";
    [HideInInspector]
    public string adresse_postale = "";
    [HideInInspector]
    public string code_postal = "";
    [HideInInspector]
    public string commune = "";

    public string FootWidth = "";

    /// <summary>
    /// Defaults that hold until GenreParaValue applies a gender preset.
    /// </summary>
    public float taille=1.4f;
    public float poids=45;
    public string TypePied = "";

    public Type_pied.TTypePied TypePied2 = Type_pied.TTypePied.tcNone;

    public List<CartoInfoData> DynamicFrameListG = new List<CartoInfoData>();
    public List<CartoInfoData> DynamicFrameListD = new List<CartoInfoData>();
    public CartoInfoData StaticFrame = new CartoInfoData();

    public string test = "bonjour";
    public string couleur = "0";

    public void GenreParaValue(int genreselect)
    {
        // pour simuler l'echelle des pieds


        switch (genreselect)
        {
            // Codes 0, 1 and 2 pick a preset; any other code leaves height and weight unchanged.
            case 0:
                //homme
                taille = 1.75f;
                poids = 85f;
                break;
            case 1:
                //enfant
                taille = 1.0f;
                poids = 40;
                break;
            case 2:
                // femme
                taille = 1.6f;
                poids = 60;
                break;


        }
    }

    public void SauvegardeCartoDyn(List<CartoInfoData> listCartoGauche, List<CartoInfoData> listCartoDroit)
    {

        // Keeps the caller's list objects rather than copies, so later changes to those lists show
        // here too.
        Instance.DynamicFrameListG = listCartoGauche;
        Instance.DynamicFrameListD = listCartoDroit;

    }
    public void SauvegardeCartoStat(CartoInfoData _lacartoactuelle)
    {

        Instance.StaticFrame = new CartoInfoData();
        // Deep-copies the array cell by cell, so later writes to the live frame do not alter the
        // archive. Fields not copied below keep the values of a new CartoInfoData.
        Instance.StaticFrame.DernTrame_Tableau = new byte[_lacartoactuelle.DernTrame_Tableau.GetLength(0), _lacartoactuelle.DernTrame_Tableau.GetLength(1)];

        for (int x = 0; x < _lacartoactuelle.DernTrame_Tableau.GetLength(0); x++)
        {
            for (int y = 0; y < _lacartoactuelle.DernTrame_Tableau.GetLength(1); y++)
            {
                 Instance.StaticFrame.DernTrame_Tableau[x, y] = _lacartoactuelle.DernTrame_Tableau[x, y];
        }
        }
        Instance.StaticFrame.CopX= _lacartoactuelle.CopX;
        Instance.StaticFrame.CopY = _lacartoactuelle.CopY;
        Instance.StaticFrame.DernTrame_val_max = _lacartoactuelle.DernTrame_val_max;
        Instance.StaticFrame.DernTrame_val_min = _lacartoactuelle.DernTrame_val_min;

        Instance.StaticFrame.sommeG = _lacartoactuelle.sommeG;
        Instance.StaticFrame.sommeD = _lacartoactuelle.sommeD;
    }
    /// <summary>
    /// This overload takes CartoInfo lists and does nothing.
    /// </summary>
    public void SauvegardeCartoDyn(List<CartoInfo> _dynamicFrameList)
    {
    }
    public void ConnectAndStart()
    {
        // Flags dynamic data as ready and counts one more received frame.
        DynamicFrameListReady = true;
        nombreTramerecu += 1;
    }

}
