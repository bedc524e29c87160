/*
 * Classifies the feet on the latest pressure frame as flat, cavus or normal, and passes the result
 * to ChoixSemelle for display. Start reads the grid size from SettingsGlob, then GetTypeFromStatic
 * analyses the left and right column halves separately. A gap of unpressed rows between the first
 * and last active rows marks cavus. Otherwise, the share of pressed cells that lie in a middle
 * band of the foot decides flat versus normal. The two verdicts are merged: flat takes precedence
 * over normal, and normal over cavus.
 */
using TMPro;
using UnityEngine;

public class Type_pied : MonoBehaviour
{
    /// <summary>
    /// Percentage of the foot's active length, measured back from the last active row, that
    /// CalculRapportSurfMedio leaves out when placing the end of the middle band.
    /// </summary>
    private const int TALON = 30;
    private const int MEDIO = 34;
    private const int AVANT = 20;

    public enum TFOOT
    {
        tfTwice,
        tfLeft,
        tfRight
    }

    public enum TTypePied
    {
        tcFlat,
        tcCavus,
        tcNormal,
        tcNone
    }

    /// <summary>
    /// Flat-foot threshold on the integer percentage returned by CalculRapportSurfMedio. Only a
    /// ratio strictly above 21 gives tcFlat, so exactly 21 still counts as normal.
    /// </summary>
    int SeuilPiedPlat = 21;
    byte NbCapX;
    byte NbCapY;

    int DimImage;

    /// <summary>
    /// A cell must exceed this value to count as pressed in CheckRow and CalculRapportSurfMedio; at
    /// its default of 0, any nonzero cell counts.
    /// </summary>
    public byte CurFilter;

    public static float rMedioPG;
    public static float rMedioPD;

    TMP_Text m_textAna;
    TMP_Text m_textReco;

    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("start CALCUL RECO");
        // The grid size must be read before GetTypeFromStatic, since every row and column bound in
        // the analysis comes from NbCapX and NbCapY.
        NbCapX = SettingsGlob.Instance.NbCol;
        NbCapY = SettingsGlob.Instance.NbLigne;
        DimImage = NbCapX * NbCapX;
        SaveData.Instance.TypePied2 = GetTypeFromStatic(CartoInfo.Instance.cartoInfoData.DernTrame_Tableau);

        m_textAna = GameObject.Find("AnalyseTxttmp").GetComponent<TMP_Text>();
        m_textReco = GameObject.Find("RecoTxttmp").GetComponent<TMP_Text>();
        ChoixSemelle comChoix = this.gameObject.GetComponent<ChoixSemelle>();
        // The result is stored in SaveData first, and the same value then drives both the texts
        // and the insole image.
        comChoix.updateTextes(SaveData.Instance.TypePied2, m_textAna, m_textReco);
        comChoix.updateImgSemelle(SaveData.Instance.TypePied2);
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Scans rows from 0 upward and returns the first one CheckRow finds pressed. When none is
    /// pressed, RetLine has risen from -1 once per row and is then lowered by one, so the result is
    /// NbCapY - 2 (38 for 40 rows).
    /// </summary>
    public int GetFirstActiveLine(TFOOT Foot, byte[,] tab)
    {
        byte curline = 0;
        int RetLine = -1;

        while (curline < NbCapY)
        {
            if (CheckRow(Foot, curline, tab))
            {
                return curline;
            }
            curline++;
            RetLine++;
        }
        RetLine--;
        return RetLine;
    }

    /// <summary>
    /// Scans rows from NbCapY - 1 down to 1 and returns the first pressed one, so row 0 is never
    /// tested. When no row is pressed, RetLine has risen once per scanned row from -1, giving
    /// NbCapY - 2.
    /// </summary>
    public int GetLastActiveLine(TFOOT Foot, byte[,] tab)
    {
        byte curline;
        int RetLine = -1;

        curline = (byte)(NbCapY - 1);
        while (curline > 0)
        {
            if (CheckRow(Foot, curline, tab))
            {
                return curline;
            }
            curline--;
            RetLine++;

        }
        return RetLine;
    }

    /// <summary>
    /// Runs the same two-step test on the left half, then on the right half, of tab. A half with
    /// any unpressed row from its first active row up to, but not including, its last active row is
    /// cavus. Otherwise, a middle-band share above SeuilPiedPlat is flat, and anything else is
    /// normal.
    /// </summary>
    public TTypePied GetTypeFromStatic(byte[,] tab)
    {
        TTypePied PiedDroit = TTypePied.tcNone;
        TTypePied PiedGauche = TTypePied.tcNone;
        int NumberEmpty = 0; // number of empty line on the foot
        byte FirstActivLine;
        byte LastActivLine;
        byte iRow;
        float SurfRatio = 0;
        bool dbgOutput = false;

        // The left half (tfLeft) feeds PiedDroit and the right half feeds PiedGauche.
        // getGlobalRecommendation treats both arguments alike, so this pairing does not change the
        // outcome.
        FirstActivLine = (byte)GetFirstActiveLine(TFOOT.tfLeft, tab);
        LastActivLine = (byte)GetLastActiveLine(TFOOT.tfLeft, tab);

        if (dbgOutput)
        {
            Debug.Log("1st/Last activ line " + FirstActivLine.ToString() + " / " + LastActivLine.ToString());
            Debug.Log("plate size " + NbCapX.ToString() + " x " + NbCapY.ToString());
        }

        // Test s'il y a des lignes vides entre Premiere et Derniere Active line
        for (iRow = FirstActivLine; iRow < LastActivLine; iRow++)
        {
            // The < bound skips the last active row itself, which is pressed by definition.
            if (!CheckRow(TFOOT.tfLeft, iRow, tab))
                NumberEmpty++;
        }

        if (dbgOutput)
            Debug.Log("nb empty row " + NumberEmpty.ToString());
        // A single gap row is enough. For example, a print pressed on rows 5-15 and 22-35 with
        // nothing between gives NumberEmpty 6 and tcCavus, without computing the ratio.
        if (NumberEmpty > 0)
        {
            PiedDroit = TTypePied.tcCavus;
        }
        else
        {
            // Calcul la surface tot et celle du rectancle median
            SurfRatio = CalculRapportSurfMedio(TFOOT.tfLeft, tab);
            if (dbgOutput)
                Debug.Log("Surf Medio Ratio " + SurfRatio.ToString());
            if (SurfRatio > SeuilPiedPlat)
            {
                PiedDroit = TTypePied.tcFlat;
            }
            else
            {
                PiedDroit = TTypePied.tcNormal;
            }
        }

        // Pied Gauche
        NumberEmpty = 0;
        FirstActivLine = (byte)GetFirstActiveLine(TFOOT.tfRight, tab);
        LastActivLine = (byte)GetLastActiveLine(TFOOT.tfRight, tab);

        // Test s'il y a des lignes vides entre Premiere et Derniere Active line
        for (iRow = FirstActivLine; iRow < LastActivLine; iRow++)
        {
            if (!CheckRow(TFOOT.tfRight, iRow, tab))
                NumberEmpty++;
        }
        if (NumberEmpty > 0)
        {
            PiedGauche = TTypePied.tcCavus;
        }
        else
        {
            if (CalculRapportSurfMedio(TFOOT.tfRight, tab) > SeuilPiedPlat)
            {
                PiedGauche = TTypePied.tcFlat;
            }
            else
            {
                PiedGauche = TTypePied.tcNormal;
            }
        }

        return getGlobalRecommendation(PiedGauche, PiedDroit);
    }

    /// <summary>
    /// Tests columns minCol up to maxCol - 1, because the loop stops before maxCol. With NbCapX 40,
    /// tfLeft checks columns 0-18, tfRight 20-38 and tfTwice 0-38. Returns true on the first cell
    /// above CurFilter.
    /// </summary>
    public bool CheckRow(TFOOT Foot, byte Row, byte[,] tab)
    {
        bool Ret = false;
        int iCol = 0;
        int minCol = 0;
        int maxCol = 0;

        switch (Foot)
        {
            case TFOOT.tfTwice:
                minCol = 0;
                maxCol = NbCapX - 1;
                break;
            case TFOOT.tfLeft:
                minCol = 0;
                maxCol = (NbCapX / 2) - 1;
                break;
            case TFOOT.tfRight:
                minCol = NbCapX / 2;
                maxCol = NbCapX - 1;
                break;
        }

        for (iCol = minCol; iCol < maxCol; iCol++)
        {
            if (tab[Row, iCol] > CurFilter)
            {
                Ret = true;
                break;
            }
        }

        return Ret;
    }

    /// <summary>
    /// Returns the integer percentage of the half's pressed cells that lie strictly between
    /// RowMedioBeginning and RowMedioEnd. Example: first active row 5, last 35, span 30.
    /// RowMedioEnd = 35 - 900/100 = 26 and RowMedioBeginning = 35 - 1920/100 = 16, so rows 17 to 25
    /// form the band.
    /// </summary>
    public float CalculRapportSurfMedio(TFOOT Foot, byte[,] tab)
    {
        int surftot = 0;
        int surfmedio = 0;
        int RowStart;
        float ratio = 0;
        int RowMedioBeginning, RowMedioEnd;
        int iCol;
        int iRow;

        int ColumnStart;

        RowStart = GetFirstActiveLine(Foot, tab);
        RowMedioEnd = GetLastActiveLine(Foot, tab);
        RowMedioEnd = RowMedioEnd - ((RowMedioEnd - RowStart) * TALON) / 100;
        RowMedioBeginning = GetLastActiveLine(Foot, tab);
        RowMedioBeginning = RowMedioBeginning - ((RowMedioBeginning - RowStart) * 64) / 100; // 64%

        if (Foot == TFOOT.tfLeft)
        {
            ColumnStart = 0;
        }
        else
        {
            ColumnStart = NbCapX / 2;
        }
        // Covers columns ColumnStart to ColumnStart + NbCapX/2 - 2 and rows 0 to NbCapY - 2, so
        // the last row and the last column of each half are not counted.
        for (iCol = ColumnStart; iCol < ColumnStart + ((NbCapX / 2) - 1); iCol++)
        {
            for (iRow = 0; iRow < NbCapY - 1; iRow++)
            {
                if (tab[iRow, iCol] > CurFilter)
                {
                    surftot++;
                    if (iRow > RowMedioBeginning && iRow < RowMedioEnd)
                        surfmedio++;
                }
            }
        }

        if (surftot > 0)
        {
            // Integer division runs before Mathf.Round, so the percentage is already truncated: 50
            // band cells out of 200 give 25, and 41 out of 200 give 20. With no pressed cell, the
            // ratio stays 0.
            ratio = Mathf.Round(((surfmedio * 100) / surftot));
        }
        return (ratio);
    }


    /// <summary>
    /// Flat wins if either foot is flat; otherwise normal wins if either foot is normal. Cavus is
    /// returned only when neither foot is flat or normal.
    /// </summary>
    public TTypePied getGlobalRecommendation(TTypePied Pied_Droit, TTypePied Pied_Gauche)
    {
        if ((Pied_Droit == TTypePied.tcFlat) || Pied_Gauche == TTypePied.tcFlat)
        {
            return TTypePied.tcFlat;
        }
        else if (((Pied_Droit == TTypePied.tcNormal) || (Pied_Gauche == TTypePied.tcNormal)))
        {
            return TTypePied.tcNormal;
        }
        else
        {
            return TTypePied.tcCavus;
        }
    }
}
