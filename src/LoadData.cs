/*
 * Drives a foot-pressure acquisition screen in static or dynamic mode, chosen by TypeMesure. Start
 * takes the ConnexionSelector from leconnecteur and records the start time. Update then fires a
 * one-shot start: in demo mode it loads bundled sample data, otherwise it asks the connection
 * selector to connect and measure. In dynamic mode Update also watches the left and right frame
 * lists in CartoInfo. The first non-empty left list moves the highlight to the right foot and
 * starts a second measure, and the first non-empty right list advances the scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Networking;

public class LoadData : MonoBehaviour
{
    /// <summary>
    /// Expected to be "Static" or "Dynamic"; any other value makes Update do nothing.
    /// </summary>
    public string TypeMesure;
    private string M_Path;
    private string M_Stockage;
    private string NomDeFichier;

    /// <summary>
    /// Taken from leconnecteur in Start; used to start connections and measures and to count
    /// frames.
    /// </summary>
    private ConnexionSelector connSelectScript;
    /// <summary>
    /// Time.time at Start; Update measures its start delays from here.
    /// </summary>
    private float fire_start_time;
    void Awake()
    {
        // Publishes the mode in SettingsGlob during Awake, so other components can read
        // AcquisitionMode from their own Start.
        SettingsGlob.Instance.AcquisitionMode = TypeMesure;
    }
    void Start()
    {
        // leconnecteur must be set in the Inspector and carry a ConnexionSelector, since every
        // later call through connSelectScript needs it.
        connSelectScript = leconnecteur.GetComponent<ConnexionSelector>();
        fire_start_time = Time.time;
        if (TypeMesure == "Dynamic")
        {
            InitDynamique();

        }
    }

    public void InitDynamique()
    {
        // Rearms both one-shot transitions and empties the shared lists, so frames left from an
        // earlier run cannot fire Update's left or right transition at once.
        DynadroitStart1fois = true;
        DynaDroitOk1fois = true;
        CartoInfo.Instance.cartoInfoDataDynGauche.Clear();
        CartoInfo.Instance.cartoInfoDataDynDroit.Clear();

        // Objects named PiedG and PiedD must exist, because the null checks only cover a missing
        // component. The left foot blinks at full white so the left side is measured first.
        Clignote clignotant = GameObject.Find("PiedG").GetComponent<Clignote>();
        if (clignotant != null)
        {
            clignotant.clignoter = true;
        }
        Image piedG = GameObject.Find("PiedG").GetComponent<Image>();
        if (piedG != null)
        {
            piedG.color = Color.white;
        }
        Image piedD = GameObject.Find("PiedD").GetComponent<Image>();
        if (piedD != null)
        {
            // The right foot is drawn white at 22% opacity and does not blink until the left side
            // is stored.
            piedD.color = new Color(1, 1, 1, 0.22f);
        }
        clignotant = GameObject.Find("PiedD").GetComponent<Clignote>();
        if (clignotant != null)
        {
            clignotant.clignoter = false;
        }

    }
    /// <summary>
    /// One-shot guard for the initial load or connection start.
    /// </summary>
    private bool load1fois = true;
    /// <summary>
    /// Guard for the left-stored transition; cleared the first time the left list holds frames.
    /// </summary>
    private bool DynadroitStart1fois = true;
    /// <summary>
    /// Guard for the right-stored transition that changes scene.
    /// </summary>
    private bool DynaDroitOk1fois = true;
    // Update is called once per frame
    void Update()
    {
        if (TypeMesure == "Static")
        {
            if (SettingsGlob.Instance.DemoMode)
            {

                // Demo static mode waits 7 s, then loads the sample matrix once; live mode below
                // waits 1 s, then connects once.
                if ((load1fois) && ((Time.time - fire_start_time) > 7))
                {
                    LoadMatrixData();
                    load1fois = false;
                }
            }
            else
            {
                if ((load1fois) && ((Time.time - fire_start_time) > 1))
                {
                    connSelectScript.initconnexionAndStart();
                    load1fois = false;
                }

            }
        }
        if (TypeMesure == "Dynamic")
        {
            if (load1fois)
            {
                // Demo dynamic mode starts the timed sample loader on the first frame, with no
                // delay.
                if (SettingsGlob.Instance.DemoMode)
                {
                    load1fois = false;
                    // en construction poutr le dynamique lest valeurs par defaut
                    StartCoroutine(LoadDynamicMatrixData());
                }
                else
                {
                    if ((Time.time - fire_start_time) > 1)
                    {
                        load1fois = false;

                        connSelectScript.initconnexionAndStart();
                    }

                }
            }
            // First frame with left data: the left foot stops blinking and turns translucent
            // green, the right foot starts blinking, and a right measure begins.
            if ((DynadroitStart1fois) && (CartoInfo.Instance.cartoInfoDataDynGauche.Count > 0))
            {
                DynadroitStart1fois = false;
                Debug.Log("dynamique Gauche stockée.");
                Clignote clignotant = GameObject.Find("PiedG").GetComponent<Clignote>();
                if (clignotant != null)
                {
                    clignotant.clignoter = false;
                }

                Image piedG = GameObject.Find("PiedG").GetComponent<Image>();
                if (piedG != null)
                {
                    Debug.Log("image PiedG trouvé");
                    piedG.color = new Color32(126, 253, 0, 90);
                }
                Image piedD = GameObject.Find("PiedD").GetComponent<Image>();
                if (piedD != null)
                {
                    piedD.color = new Color(0.1f, 0.1f, 0.1f, 0.1f);
                }

                clignotant = GameObject.Find("PiedD").GetComponent<Clignote>();
                if (clignotant != null)
                {
                    clignotant.ForceCouleur(Color.white);
                    clignotant.clignoter = true;
                }
                // on relance une mesure Dynamic Droite
                connSelectScript.StartMeasure();

            }
            // First frame with right data ends the dynamic sequence by advancing the scene,
            // passing false to changeSceneSuivante.
            if ((DynaDroitOk1fois) && (CartoInfo.Instance.cartoInfoDataDynDroit.Count > 0))
            {
                DynaDroitOk1fois = false;
                Debug.Log("dynamique Droite stockée.");
                GameObject.Find("SceneChange").GetComponent<ChangeScene>().changeSceneSuivante(false);
            }
        }

    }



    public void SaveMatrixData()
    {
        // Only logged; the file below is named from M_Stockage.
        M_Path = Application.dataPath;
        Debug.Log(" Path :" + M_Path);

        string L_NewFile;
        int iL;

        // StreamWriter truncates any existing file, so it ends up holding exactly 40 empty lines.
        using (StreamWriter writer = new StreamWriter(M_Stockage + ".txt"))
        {
            for (iL = 0; iL < 40; iL++)
            {
                L_NewFile = "";
                writer.WriteLine(L_NewFile);
            }
        }
    }

    public IEnumerator LoadDynamicMatrixData()
    {

        // The sample text holds a left part and a right part separated by '|', and each part is a
        // ';'-separated list of frames.
        string pressionTexte = Resources.Load<TextAsset>("dynamiqueexemple").ToString();
        // Sets the shared grid to 48 by 48 for every later reader, replacing the 40 by 40 default.
        SettingsGlob.Instance.NbLigne = 48;
        SettingsGlob.Instance.NbCol = 48;

        string[] pressionTexteSplit = pressionTexte.Split('|');
        // These delays turn the Update watcher into a timed sequence: left data appears after 4 s
        // and right data after 8 s.
        yield return new WaitForSeconds(4);
        // Gauche:
        {

            // Each ';' piece becomes one frame, including an empty piece after a trailing
            // separator. It is decoded to a NbLigne by NbCol array, with its peak cached in
            // DernTrame_val_max.
            string[] pressionT = pressionTexteSplit[0].Split(';');

            List<CartoInfoData> DynamicFrameListG = new List<CartoInfoData>();
            foreach (string p in pressionT)
            {
                CartoInfoData _lacartoactuelle = new CartoInfoData();
                _lacartoactuelle.DernTrame_Tableau = ExportData.Base64StringToArray2D(p, SettingsGlob.Instance.NbLigne, SettingsGlob.Instance.NbCol);
                _lacartoactuelle.DernTrame_val_max = ExportData.GetMax(_lacartoactuelle.DernTrame_Tableau);
                _lacartoactuelle.SizeX = SettingsGlob.Instance.NbCol;
                _lacartoactuelle.SizeY = SettingsGlob.Instance.NbLigne;
                DynamicFrameListG.Add(_lacartoactuelle);
            }
            // The list is assigned whole only after all its frames are built, so Update never sees
            // a half-filled list.
            CartoInfo.Instance.cartoInfoDataDynGauche = DynamicFrameListG;
        }
        // Waits again before the right side. The text must contain a '|', or indexing part 1 below
        // throws.
        yield return new WaitForSeconds(4);

        {
            // DROITE:
            string[] pressionTD = pressionTexteSplit[1].Split(';');
            List<CartoInfoData> DynamicFrameListD = new List<CartoInfoData>();
            foreach (string p in pressionTD)
            {
                CartoInfoData _lacartoactuelle = new CartoInfoData();
                _lacartoactuelle.DernTrame_Tableau = ExportData.Base64StringToArray2D(p, SettingsGlob.Instance.NbLigne, SettingsGlob.Instance.NbCol);
                _lacartoactuelle.DernTrame_val_max = ExportData.GetMax(_lacartoactuelle.DernTrame_Tableau);
                _lacartoactuelle.SizeX = SettingsGlob.Instance.NbCol;
                _lacartoactuelle.SizeY = SettingsGlob.Instance.NbLigne;
                DynamicFrameListD.Add(_lacartoactuelle);
            }
            // Publishing the right list trips Update's final transition to the next scene.
            CartoInfo.Instance.cartoInfoDataDynDroit = DynamicFrameListD;
        }

    }
    public void LoadMatrixData()
    {
        // Expects up to 40 non-empty lines, each with at least 40 ';'-separated numbers from 0 to
        // 255. Extra columns are ignored; fewer columns, more than 40 lines or a non-byte value
        // throw.
        string pressionTexte = Resources.Load<TextAsset>("matriceexemple").ToString();
        byte[,] array = new byte[40, 40];

        // Min and max skip zeros, so an all-zero matrix leaves max 0 and min 255. Example: a row
        // 0;7;3;0 gives max 7 and min 3.
        byte MaxValue = 0;
        byte MinValue = 255;

      

        // CRLF becomes LF first so Windows line endings split the same way. Blank lines, such as a
        // trailing one, are skipped and do not use up a row.
        string[] lines = pressionTexte.Replace("\r\n", "\n").Split("\n".ToCharArray());

        byte b;
        int nombreligne = 0;
        foreach (string line in lines)
        {
            if (line != null & line != "")
            {
                string[] values = line.Split(';');
                for (int j = 0; j < 40; j++)
                {
                    b = Convert.ToByte(values[j]);
                   array[nombreligne, j] = b;
                    if (b != 0)
                    {
                        if (b > MaxValue)
                        {
                            MaxValue = b;
                        }

                        if (b < MinValue)
                        {
                            MinValue = b;
                        }
                    }

                }
                nombreligne ++;
            }
        }
        // lien vers CartoInfo.Instance.cartoInfoData.DernTrame_Tableau 
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = array;
        CartoInfo.Instance.cartoInfoData.DernTrame_val_max = MaxValue;
        CartoInfo.Instance.cartoInfoData.DernTrame_val_min = MinValue;
        // Bumps the selector's received-frame counter once the frame is stored in CartoInfo.
        connSelectScript.nombreTramerecuSelect += 1;

    }
    public GameObject leconnecteur;
}
