/*
 * Draws pressure-sensor frames on the active Unity terrain as relief and as a colour mask, and
 * runs the hold-still countdown of a static acquisition. Start reads the global settings and picks
 * one of three paths: a single draw of the stored last frame, a real-time path where Update
 * redraws each new frame, or a looped animation of frames built from left and right dynamic data.
 * Every path sets MatrixToDraw and MatrixToDraw_Max and then calls Statique3D. Statique3D
 * upsamples the matrix twice with resizeBilinearGray2D and normalises each cell above a threshold.
 * It writes that value as terrain height and as a palette colour from GetIndexPalette and
 * PaletteCouleurs. In real time, a centre of pressure held in the middle for 6 seconds archives
 * the measure and switches the UI to its result state, while leaving the middle resets it through
 * reinitChrono.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Diagnostics;
using TMPro;

public class TerrainDynamic : MonoBehaviour
{
    /// <summary>
    /// Terrain whose heightmap and material are rewritten by every Statique3D call; hmWidth and
    /// hmHeight both take its heightmap resolution, so the height array read and written is square.
    /// </summary>
    Terrain terr;
    private int hmWidth;
    private int hmHeight;
    private byte[,] TableauAAfficher;
    private byte valmaxatteint;
    private SplatPrototype[] terrainTexture;
    private int indexLecteur;
    private GameObject balanceGD;
    private GameObject balanceCoteG;
    private GameObject balanceCoteD;
    private GameObject baltextDroit;
    private GameObject baltextGauche;
    private SpriteRenderer _cibleActive;
    public UnityEngine.UI.Image limagetest;
    private bool GardeEmpreintes = true;
    /// <summary>
    /// Cells at or below this value are drawn with zero height and a transparent pixel; values
    /// above it are shifted down by it before normalising.
    /// </summary>
    private byte seuilaffichage = 1;
    private Animator Chronoanimator;

    /// <summary>
    /// When true, Update plays MatrixToDrawList as an animation, advancing one frame per 0.1
    /// seconds of unscaled time.
    /// </summary>
    private bool AnimDynamique = true;
    private bool affichegauche = true;
    /// <summary>
    /// Frames of the animation; when the list is empty Update rebuilds it from the left and right
    /// dynamic data, so clearing it forces a rebuild.
    /// </summary>
    private List<CartoInfoData> MatrixToDrawList = new List<CartoInfoData>();
    /// <summary>
    /// Real-time mode: Update redraws each new frame from CartoInfo and runs the centring
    /// countdown.
    /// </summary>
    private bool TempsReel;
    /// <summary>
    /// Matrix drawn by Statique3D; callers set it and MatrixToDraw_Max before each call, and the
    /// maximum is the divisor used for normalising.
    /// </summary>
    private byte[,] MatrixToDraw;
    private byte MatrixToDraw_Max;

    /// <summary>
    /// Set once the count animation has been started, so startChrono is launched at most once until
    /// reinitChrono clears it.
    /// </summary>
    private bool chronoencours;
    private int matrixnull;
    /// <summary>
    /// Index of the last frame drawn in real time; it starts at 0, so a frame whose indexCarto is 0
    /// is not drawn until the index changes.
    /// </summary>
    private int refmatrix;
    static private byte nbcaptligne = 40;

    /// <summary>
    /// Time at which the centre of pressure entered the central zone; 0 means the countdown is not
    /// running.
    /// </summary>
    private float starttime = 0.0f;
    // The pressure picture on the terrain, made by Statique3D and destroyed when replaced.
    private Texture2D textureAffichee;
    private float totTime = 0.0f;  //accumulates delta time.
    /// <summary>
    /// Exponential moving average of the unscaled frame time, updated at the end of every Update.
    /// </summary>
    private float deltaTime = 0.0f;

    // Use this for initialization
    void Start()
    {
        terr = Terrain.activeTerrain;
        hmWidth = terr.terrainData.heightmapResolution;
        hmHeight = terr.terrainData.heightmapResolution;
        // A maximum LOD of 0 keeps the terrain at full heightmap detail, so the drawn relief is
        // not simplified.
        Terrain.activeTerrain.heightmapMaximumLOD = 0;

        balanceGD = GameObject.Find("balanceFolder");
        balanceCoteG = GameObject.Find("niveauCylindreG");
        balanceCoteD = GameObject.Find("niveauCylindreD");
        baltextGauche = GameObject.Find("baltextG");
        baltextDroit = GameObject.Find("baltextD");

        Chronoanimator = GameObject.Find("Text_Count").GetComponent<Animator>();

        // Built before any drawing, because the demo Static branch below already calls Statique3D,
        // which reads the palette through DefineColor.
        PaletteCouleurs = GenerePalette();

        TableauAAfficher = new byte[SettingsGlob.Instance.NbLigne, SettingsGlob.Instance.NbCol];
        // Demo mode never reads live frames: a Static acquisition draws the stored last frame
        // once, and any other mode loops the animation.
        if (SettingsGlob.Instance.DemoMode)
        {
            TempsReel = false;
            if (SettingsGlob.Instance.AcquisitionMode == "Static")
            {
                MatrixToDraw = CartoInfo.Instance.cartoInfoData.DernTrame_Tableau;
                MatrixToDraw_Max = CartoInfo.Instance.cartoInfoData.DernTrame_val_max;
                AnimDynamique = false;
                Statique3D();
            }
            else
            {
                AnimDynamique = true;
            }

        }
        else
        {
            // Outside demo mode only a Static acquisition runs in real time; in Dynamic mode the
            // list is emptied so Update rebuilds it from the current left and right data.
            TempsReel = (SettingsGlob.Instance.AcquisitionMode == "Static");
            if (SettingsGlob.Instance.AcquisitionMode == "Dynamic")
            {
                AnimDynamique = true;    //on écrase le choix par défaut de la mise en connexion. Si mode dyn on force le display en anim
                MatrixToDrawList.Clear();
            }
            else
            {
                AnimDynamique = false;
            }
        }

        // The active target sprite is looked up only for real time; otherwise it stays null and
        // the null checks in Update skip it.
        if (TempsReel)
        {
            _cibleActive = GameObject.Find("CibleActive").GetComponent<SpriteRenderer>();
        }
    }



    /// <summary>
    /// Toggles the balance panel; GardeEmpreintes is always set to the opposite of the panel's new
    /// visibility.
    /// </summary>
    public void showbalance()
    {

        if (balanceGD.activeSelf == true)
        {
            balanceGD.SetActive(false);
            GardeEmpreintes = true;

        }
        else
        {
            balanceGD.SetActive(true);
            GardeEmpreintes = false;
        }
    }

    /// <summary>
    /// Outside demo mode, asks ConnexionSelector to stop the static stream and passes deco through;
    /// any exception is logged and not rethrown.
    /// </summary>
    public void Stop_flux_statique(bool deco = false)
    {
        try
        {
            if (SettingsGlob.Instance.DemoMode == false)
            {
                ConnexionSelector.Instance.StopStatic(deco);
            }
        }
        catch (Exception e) { UnityEngine.Debug.LogException(e); }
    }


    /// <summary>
    /// Puts the scene back in its waiting-for-centring state: hides Next and Last, restores the
    /// title, the fixed targets and an empty count text, hides the active target, and starts then
    /// stops the camera path.
    /// </summary>
    public void reinitChrono()
    {
        GameObject.Find("Next").GetComponent<Image>().enabled = false;
        GameObject.Find("Last").GetComponent<Image>().enabled = false;
        GameObject.Find("titrepart1").GetComponent<Text>().text = CustomAndTranslate.Traduire("acquistattitle");
        GameObject.Find("Text_Count").GetComponent<TextMeshProUGUI>().text = "";
        GameObject.Find("Ciblefixe").GetComponent<SpriteRenderer>().enabled = true;
        GameObject.Find("target").GetComponent<SpriteRenderer>().enabled = true;
        GameObject.Find("CibleActive").GetComponent<SpriteRenderer>().enabled = false;
        GameObject.Find("Path").GetComponent<CPC_CameraPath>().PlayPath(20);
        GameObject.Find("Path").GetComponent<CPC_CameraPath>().StopPath();
        // Real time resumes only outside demo mode; clearing chronoencours and starttime lets the
        // next centred frame restart the countdown from zero.
        if (SettingsGlob.Instance.DemoMode == false)
        {
            TempsReel = true;
        }
        chronoencours = false;
        starttime = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // A frame is redrawn only when indexCarto differs from refmatrix, so several Updates on
        // the same frame draw it once.
        if (TempsReel)                                   //corrigage normalisation difference R/L et delta foot
        {
            if (CartoInfo.Instance.cartoInfoData.DernTrame_Tableau != null)
            {
                MatrixToDraw = CartoInfo.Instance.cartoInfoData.DernTrame_Tableau;
                MatrixToDraw_Max = CartoInfo.Instance.cartoInfoData.DernTrame_val_max;
                if (MatrixToDraw != null)
                {
                    if (CartoInfo.Instance.cartoInfoData.indexCarto != refmatrix)
                    {
                        refmatrix = CartoInfo.Instance.cartoInfoData.indexCarto;
                        Statique3D();

                        // CopX and CopY are divided by the column and row counts to give a
                        // fraction of the grid; with 40 columns, a CopX of 20 gives 0.5, the
                        // middle.
                        float taillecop_X = CartoInfo.Instance.cartoInfoData.CopX / CartoInfo.Instance.cartoInfoData.DernTrame_Tableau.GetLength(1);
                        float taillecop_Y = CartoInfo.Instance.cartoInfoData.CopY / CartoInfo.Instance.cartoInfoData.DernTrame_Tableau.GetLength(0);
                        // If either fraction is 0, the centring check is skipped for this frame
                        // and the countdown state is left as it was.
                        if (taillecop_X != 0 && taillecop_Y != 0)
                        {
                            // The central zone lies strictly between 0.42 and 0.58 on both axes; a
                            // value of exactly 0.42 counts as off-centre.
                            if (taillecop_X > 0.42 && taillecop_X < 0.58 && taillecop_Y > 0.42 && taillecop_Y < 0.58)
                            {
                                if (_cibleActive != null)
                                {
                                    _cibleActive.enabled = true;


                                }

                                // A starttime of 0 marks the first centred frame; later centred
                                // frames keep the original start, so chroTime keeps growing.
                                if (starttime == 0)
                                {
                                    starttime = Time.time;
                                }
                                float chroTime = Time.time - starttime;
                                // Between 3 and 6 seconds the count animation is started once;
                                // past 6 seconds the measure is finalised.
                                if (chroTime > 3)
                                {
                                    if (chroTime > 6)
                                    {
                                        // Finalisation stops real time on the SceneChange object's
                                        // TerrainDynamic and archives the static measure through
                                        // SavingMeasure. It then shows Next and Last, plays the
                                        // camera path, hides every target and resets the count to
                                        // 4.
                                        GameObject.Find("Text_Count").GetComponent<Animator>().enabled = false;
                                        GameObject.Find("Text_Count").GetComponent<TextMeshProUGUI>().text = "";
                                        GameObject.Find("SceneChange").GetComponent<TerrainDynamic>().TempsReel = false;
                                        GameObject.Find("SceneChange").GetComponent<SavingMeasure>().ArchiveMeasureStatic();
                                        GameObject.Find("titrepart1").GetComponent<Text>().text = CustomAndTranslate.Traduire("acquistatvalidreco");
                                        GameObject.Find("Next").GetComponent<Image>().enabled = true;
                                        GameObject.Find("Last").GetComponent<Image>().enabled = true;
                                        GameObject.Find("Path").GetComponent<CPC_CameraPath>().PlayPath(20);

                                        GameObject.Find("Ciblefixe").GetComponent<SpriteRenderer>().enabled = false;
                                        GameObject.Find("target").GetComponent<SpriteRenderer>().enabled = false;
                                        GameObject.Find("CibleActive").GetComponent<SpriteRenderer>().enabled = false;
                                        GameObject.Find("Text_Count").GetComponent<sauvegarde_count>().count = 4;
                                    }
                                    else if (chronoencours == false)
                                    {
                                        chronoencours = true;
                                        StartCoroutine(startChrono());

                                    }
                                }
                            }
                            else
                            {
                                // Leaving the zone always resets the timer; the full reset below
                                // runs only when the active target is lit, that is, after the zone
                                // had been entered.
                                starttime = 0;
                                if (_cibleActive != null)
                                {
                                    if (_cibleActive.enabled == true)
                                    {
                                        GameObject.Find("Text_Count").GetComponent<sauvegarde_count>().count = 4;
                                        _cibleActive.enabled = false;
                                        if (Chronoanimator != null)
                                        {
                                            Chronoanimator.SetTrigger("reanim");
                                            Chronoanimator.enabled = false;
                                        }
                                        reinitChrono();
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    matrixnull++;
                    UnityEngine.Debug.Log("matrix null: " + matrixnull);
                }

            }
        }
        // In demo Static mode the count animation starts once without any centring check;
        // chronoencours keeps it from restarting every frame.
        if (SettingsGlob.Instance.AcquisitionMode == "Static" && SettingsGlob.Instance.DemoMode && chronoencours == false)
        { chronoencours = true;
            StartCoroutine(startChrono());
        }

        if (AnimDynamique)
        {
            // An empty list is refilled by DynBuildAnim.mixFoot from the left and right dynamic
            // data.
            if (MatrixToDrawList.Count == 0) { MatrixToDrawList = DynBuildAnim.mixFoot(CartoInfo.Instance.cartoInfoDataDynGauche, CartoInfo.Instance.cartoInfoDataDynDroit); }
            totTime += Time.unscaledDeltaTime;
            if (totTime > 0.1f)   //cette animation acts as frame rate du display
            {
                // Playback wraps to index 1, so entry 0 is shown only on the first pass, when
                // indexLecteur starts at 0.
                if (indexLecteur >= MatrixToDrawList.Count) { indexLecteur = 1; }
                MatrixToDraw = MatrixToDrawList[indexLecteur].DernTrame_Tableau;
                // Animation frames are normalised against a fixed 255, not against their own
                // maximum.
                MatrixToDraw_Max = 255;
                Statique3D();

                indexLecteur++;
                totTime = 0.0f;
            }
        }

        // Each frame moves the average one tenth of the way toward the latest frame time; an
        // average of 0.02 and a new time of 0.03 give 0.021.
        deltaTime += (Time.unscaledDeltaTime - deltaTime) * 0.1f;
    }

    private void OnGUI()
    {
    }

    /// <summary>
    /// Enables the count animator and fires activanim only if chronoencours is still true when the
    /// coroutine runs, then yields once and ends.
    /// </summary>
    IEnumerator startChrono()
    {
        if (Chronoanimator != null && chronoencours == true)
        {
            Chronoanimator.enabled = true;
            Chronoanimator.SetTrigger("activanim");

        }
        yield return 0;
    }


    /// <summary>
    /// Reads the current heights, overwrites them cell by cell from an upsampled copy of
    /// MatrixToDraw, writes them back, then replaces the terrain material's mask texture with a new
    /// one built in the same pass.
    /// </summary>
    private void Statique3D()
    {

        float[,] heights2d = terr.terrainData.GetHeights(0, 0, hmWidth, hmHeight);

        // affichage de la carto couleur
        int tailletex = 1024 * 50 / (MatrixToDraw.GetLength(0) * 2);  //ajuster la taille de l'image (donc du terrain quand on change le nb de capteur
        // The first resize doubles both sizes (200 percent) and the second scales by tailletex
        // percent; for 40 rows, 40 becomes 80 and then 512.
        byte[,] tablget = resizeBilinearGray2D(MatrixToDraw, 200, 200);

        byte[,] TableauARetourner = resizeBilinearGray2D(tablget, tailletex, tailletex);

        // Texture width follows the row count and texture height the column count of the resized
        // array.
        Texture2D acttexture2D = new Texture2D(TableauARetourner.GetLength(0), TableauARetourner.GetLength(1));
        acttexture2D.filterMode = FilterMode.Bilinear;

        for (int j = 0; j < TableauARetourner.GetLength(0); j++)
        {
            for (int i = 0; i < TableauARetourner.GetLength(1); i++)
            {
                // A value v above the threshold becomes (v - 1) / (MatrixToDraw_Max - 1); with a
                // maximum of 255, v = 128 gives 127/254, about 0.5, used both as height and as
                // palette input.
                if (TableauARetourner[j, i] > seuilaffichage)
                {
                    float vallacouleur = ((float)TableauARetourner[j, i]) - seuilaffichage;
                    vallacouleur = vallacouleur / (float)(MatrixToDraw_Max - seuilaffichage);

                    // Rows are flipped by writing row j at GetLength(0) - j in both the height
                    // array and the texture, which keeps relief and colour aligned.
                    heights2d[TableauARetourner.GetLength(0) - j, i] = vallacouleur;
                    acttexture2D.SetPixel(i, TableauARetourner.GetLength(0) - j, DefineColor(vallacouleur));
                    
                }
                else
                {
                    // Cells at or below the threshold get a fully transparent pixel and zero
                    // height, which clears any earlier relief at that spot.
                    acttexture2D.SetPixel(i, TableauARetourner.GetLength(0) - j, new Color32(0, 0, 0, 0)); // normalement l'intégralité de MatrixToDraw doit tjs être à 0
                    heights2d[TableauARetourner.GetLength(0) - j, i] = 0;
                }
            }
        }

        // Apply uploads the pixels set above; SetHeights then pushes the whole modified height
        // array back to the terrain.
        acttexture2D.Apply();
        terr.terrainData.SetHeights(0, 0, heights2d);


        TableauARetourner = null;
        tablget = null;
        // The new texture is assigned before the previous one is destroyed, so the material always
        // holds a live texture.
        terr.materialTemplate.SetTexture("_MaskTexture", acttexture2D);
        if (textureAffichee != null)
        {
            Destroy(textureAffichee);
        }
        textureAffichee = acttexture2D;

    }

    /// <summary>
    /// Colour table indexed by GetIndexPalette and filled by GenerePalette in Start.
    /// </summary>
    public Color32[] PaletteCouleurs;
    /// <summary>
    /// Scales a normalised value to a byte, turns it into a palette index and looks up the colour;
    /// 0.5 gives byte 127, which falls in the 111 to 130 band, so the index is 61 + 16/4 = 65.
    /// </summary>
    public Color32 DefineColor(double valcoul)
    {
        return PaletteCouleurs[GetIndexPalette((byte)(valcoul * 255))];
    }

    /// <summary>
    /// Blends two colours channel by channel as start + round(difference × Pourcentage / 100), with
    /// alpha forced to 255; blue going from 85 to 255 at 20 percent gives 85 + 34 = 119.
    /// </summary>
    private Color32 DegradeCouleur(Color32 CouleurDeb, Color32 CouleurFin, int Pourcentage)
    {
        byte rouge;
        byte vert;
        byte bleu;
        rouge =(byte)(CouleurDeb.r + Math.Round(((float)(CouleurFin.r - CouleurDeb.r)) * Pourcentage / (double)100));
        vert = (byte)(CouleurDeb.g + Math.Round(((float)(CouleurFin.g - CouleurDeb.g)) * Pourcentage / (double)100));
        bleu = (byte)(CouleurDeb.b + Math.Round(((float)(CouleurFin.b - CouleurDeb.b)) * Pourcentage / (double)100));

        
        return new Color32 { r = rouge, g = vert, b =bleu , a = 255 };
    }
    /// <summary>
    /// Builds the 256-entry palette from 20 gradients. Each gradient takes 100 one-percent steps,
    /// but the index advances only every 20 steps, so each gradient leaves 5 entries at 20, 40, 60,
    /// 80 and 100 percent. Entries 1 to 100 are filled, while entry 0 and entries 101 to 255 keep
    /// the default value with every channel at zero.
    /// </summary>
    private Color32[] GenerePalette()
    {
        int IndexPaletteLoc;
        int PasActu;

        Color32[] localpal = new Color32[256];

        IndexPaletteLoc = 1;// le 0 c'est le vide
        PasActu = 20;

        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 0, 85, 255), new Color32(0, 0, 255, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }

        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 0, 255, 255), new Color32(0, 96, 255, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }

        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 96, 255, 255), new Color32(0, 144, 204, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }

        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 144, 204, 255), new Color32(96, 96, 255, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }

        
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(96, 96, 255, 255), new Color32(170, 170, 255, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }

        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(170, 170, 255, 255), new Color32(85, 197, 170, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(85, 197, 170, 255), new Color32(0, 192, 16, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 192, 16, 255), new Color32(0, 208, 32, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 208, 32, 255), new Color32(85, 231, 85, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(85, 231, 85, 255), new Color32(0, 255, 0, 255), i );
            if (i % PasActu == 0) {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(0, 255, 0, 255), new Color32(170, 255, 170, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(170, 255, 170, 255), new Color32(212, 255, 85, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(212, 255, 85, 255), new Color32(255, 255, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(255, 255, 0, 255), new Color32(255, 255, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(255, 255, 0, 255), new Color32(255, 212, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(255, 212, 0, 255), new Color32(255, 170, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(255, 170, 0, 255), new Color32(255, 144, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(255, 144, 0, 255), new Color32(255, 101, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(255, 101, 0, 255), new Color32(221, 48, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }
        for (Int32 i = 1; i <= 100; i++)
        {
            localpal[IndexPaletteLoc] = DegradeCouleur(new Color32(221, 48, 0, 255), new Color32(255, 0, 0, 255), i);
            if (i % PasActu == 0)
            {
                IndexPaletteLoc++;
            }
        }

        return localpal;
        
        

    }
    /// <summary>
    /// Compresses 0 to 255 into palette indices 0 to 100, the filled part of the palette, through
    /// bands with slopes 1, 1/2, 1, then alternating 1/3 and 1/4; 50 gives 6 + 44/2 = 28, 100 gives
    /// 56 + 4/3 = 57, and 255 gives 91 + 39/4 = 100.
    /// </summary>
    public byte GetIndexPalette(byte Valnum)
    {
        byte rep=0;
        if (Valnum <= 5)  { rep = Valnum; } else    //index palette fin des blus
        if (Valnum >= 6 & Valnum <=85) { rep = (byte)(6 + (Valnum-6) / 2); }else   //index palette fin des bleus ciel vert
        if (Valnum >= 86 & Valnum <= 95) { rep = (byte)(Valnum - 40); }else  //index palette milieu des vers idx 46-56
        if (Valnum >= 96 & Valnum <= 110) { rep = (byte)(56 + (Valnum - 96) / 3); }else  //index palette vert jaune
        if (Valnum >= 111 & Valnum <= 130) { rep = (byte)(61 + (Valnum - 111) /4); }else    //index palette milieu des jaune
        if (Valnum >= 131 & Valnum <= 145) { rep = (byte)(66 + (Valnum - 131) / 3); }else   //index palette doré
        if (Valnum >= 146 & Valnum <= 165) { rep = (byte)(71 + (Valnum - 146) / 4); }else     //index palette mileiu des ors
        if (Valnum >= 166 & Valnum <= 180) { rep = (byte)(76 + (Valnum - 166) / 3); }else   //index palette orange
        if (Valnum >= 181 & Valnum <= 200) { rep = (byte)(81 + (Valnum - 181) / 4); }else     //index palette milieu des oranges
        if (Valnum >= 201 & Valnum <= 215) { rep = (byte)(86 + (Valnum - 201) / 3); } else   //index palette rouge orangé
        if (Valnum >= 216) { rep = (byte)(91 + (Valnum - 216) / 4); }       //index traste rouge orangé et rouge

        return rep;

    }

    /// <summary>
    /// Clamps v to vmin..vmax and spreads it over four equal quarters from blue through cyan, green
    /// and yellow to red; with vmin 0 and vmax 1, the values 0, 0.25, 0.5, 0.75 and 1 give those
    /// five colours.
    /// </summary>
    private Color32 GetColour(double v, double vmin, double vmax)
    {
        double r = 1.0;
        double g = 1.0;
        double b = 1.0;

        if (v < vmin)
            v = vmin;
        if (v > vmax)
            v = vmax;
        double dv = vmax - vmin;

        if (v < (vmin + 0.25 * dv))
        {
            r = 0;
            g = 4 * (v - vmin) / dv;
        }
        else if (v < (vmin + 0.5 * dv))
        {
            r = 0;
            b = 1 + 4 * (vmin + 0.25 * dv - v) / dv;
        }
        else if (v < (vmin + 0.75 * dv))
        {
            r = 4 * (v - vmin - 0.5 * dv) / dv;
            b = 0;
        }
        else
        {
            g = 1 + 4 * (vmin + 0.75 * dv - v) / dv;   
           
            b = 0;
        }
        return new Color32((byte)(r * 255), (byte)(g * 255), (byte)(b * 255), 255);
    }



    #region methode Traitement image Matrix: resize MinVal
    /// <summary>
    /// Bilinear resize where both factors are percentages of the source size, the X factor applying
    /// to rows. The size uses integer division before rounding, so 45 rows at 150 percent give 67.
    /// The source needs at least two rows and two columns, since each output cell reads neighbours
    /// at x+1 and y+1.
    /// </summary>
    public byte[,] resizeBilinearGray2D(byte[,] pixels, int coefmultipliX , int coefmultipliY)
    {
        int firstL = pixels.GetLength(0);
        int firstC = pixels.GetLength(1);

        int lastL =  (int)Mathf.Round((firstL * coefmultipliX / 100));
        int lastC = (int)Mathf.Round((firstC * coefmultipliY / 100));


        byte[,] newTableau = new byte[lastL, lastC];
        int a, b, c, d, x, y, index;
        // The ratios divide first-1 by the output size, so x = (int)(x_ratio*k) never exceeds
        // first-2 and x+1 stays inside the source.
        float x_ratio = ((float)(firstL - 1)) / lastL;
        float y_ratio = ((float)(firstC - 1)) / lastC;
        float x_diff, y_diff;

        for (int j = 0; j < lastC; j++)
        {
            for (int k = 0; k < lastL; k++)
            {

                x = (int)(x_ratio * k);
                y = (int)(y_ratio * j);
                x_diff = (x_ratio * k) - x;
                y_diff = (y_ratio * j) - y;
              


                a = pixels[x, y] & 0xFF;
                b = pixels[x + 1, y] & 0xFF;
                c = pixels[x, y + 1] & 0xFF;
                d = pixels[x + 1, y + 1] & 0xFF;
                // The four weights sum to 1, so the result stays within 0 to 255 before the cast
                // truncates it; corners 0, 100, 0, 100 with both fractions at 0.5 give 50.
                index = (int)(a * (1 - x_diff) * (1 - y_diff) + b * (x_diff) * (1 - y_diff) + c * (y_diff) * (1 - x_diff) + d * (x_diff * y_diff));


                newTableau[k, j] = (byte)index;
            }
        }
        return newTableau;
    }

    #endregion

}
