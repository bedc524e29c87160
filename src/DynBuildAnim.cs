using System;
using System.Collections.Generic;
using System.IO;

using System.IO.Compression;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Assembles pressure frames from the plate into one animation: it combines per-frame maxima,
/// rescales, rotates and sets the left and right feet side by side.
/// </summary>
public class DynBuildAnim : MonoBehaviour
{
    private const Int32 MIN_SENSOR_VAL = 2;

    private int nbImg;
    private int dimImg;
    private int curImg;
    private byte[] rawBuffer = null;
    private MemoryStream msAnim;
    private bool loaded = false;

    private int nbCapt = 40;
    public int PD_X_FINAL = 35;
    public int DECAL_PgPd = 40;
	public int NB_CPT_FINAL = 60;
	
    
    public string path;

    /// <summary>
    /// Reads a row-major buffer with nbCapt values per row; true if any sensor in the row is above
    /// the noise floor MIN_SENSOR_VAL.
    /// </summary>
    private static bool checkRow(byte[] ptr, int row,int nbCapt ) {
        for (int i = 0; i < nbCapt; i++)
            if (ptr[row * nbCapt + i] > MIN_SENSOR_VAL)
                return true;

        return false;
    }
    /// <summary>
    /// Rescales every frame to the highest peak across the list, then inserts at index 0 a frame
    /// holding each pixel's maximum. All frames must share the first frame's size, and the list
    /// must not be empty.
    /// </summary>
    public static void CreateUltimateFrame(List<CartoInfoData> frames)
    {
        CartoInfoData ultimateFrame = new CartoInfoData();
        ultimateFrame.DernTrame_Tableau = new byte[frames[0].DernTrame_Tableau.GetLength(0), frames[0].DernTrame_Tableau.GetLength(1)];
        byte maxval = 0;
        foreach (var frame in frames)
        {
            if (frame.DernTrame_val_max > maxval)
                maxval = frame.DernTrame_val_max;
        }

        // Calibrage de frames

        for(int i = 0; i<frames.Count; i++) {
            // Calibrating before the max is taken keeps the inserted frame on the same 0..255
            // scale as the frames after it.
            frames[i] =  CalibrateFrame(frames[i], maxval);
        }
        foreach (var frame in frames) {
            for(int i = 0; i< frame.DernTrame_Tableau.GetLength(0);i++) {
                for(int j = 0; j< frame.DernTrame_Tableau.GetLength(1);j++){
                    byte val = frame.DernTrame_Tableau[i,j];
                    if(ultimateFrame.DernTrame_Tableau[i,j] < val) {
                        ultimateFrame.DernTrame_Tableau[i,j] = val;
                    }
                    if(ultimateFrame.DernTrame_val_max < val) {
                        ultimateFrame.DernTrame_val_max = val;
                    }
                }
            }
        }
        // mixFoot reads the bounding box from this element 0 and skips it when animating.
        frames.Insert(0, ultimateFrame);

    }
    /// <summary>
    /// Scales values so that max maps to 255. For example, with max 120 a value of 60 becomes 127.
    /// With maxval 0 the frame's own peak is used, and saturated 255 cells are ignored for it and
    /// stay 255. If no peak is found, the table comes back all zeros.
    /// </summary>
    public static CartoInfoData CalibrateFrame(CartoInfoData f, byte maxval = 0) {
        byte[,] calibrateTab = new byte[f.DernTrame_Tableau.GetLength(0), f.DernTrame_Tableau.GetLength(1)];
        byte max;
        if(maxval == 0) {
            max = 0; 
            for(int i = 0; i < f.DernTrame_Tableau.GetLength(0); i++) {
                for(int j = 0; j < f.DernTrame_Tableau.GetLength(1); j++) {
                    byte val = f.DernTrame_Tableau[i,j];
                    if(val > 0 && val > max && val != 255) {
                        max = val;
                    }
                }
            }
        }
        else 
            max = maxval;
        // Adaptation des valeurs
        if(max != 0) {
            for(int i = 0; i < f.DernTrame_Tableau.GetLength(0); i++) {
                for(int j = 0; j < f.DernTrame_Tableau.GetLength(1); j++) {
                    calibrateTab[i,j] = (byte)Math.Min(255.0f, f.DernTrame_Tableau[i,j] * 255.0f / max); 
                }
            }
        }
        f.DernTrame_Tableau = calibrateTab;
        return f;

    }

    /// <summary>
    /// Same test as checkRow, but down one column, stepping by nbCapt.
    /// </summary>
    private static bool checkCol(byte[] ptr, int col, int nbCapt)
    {
        for (int k = 0; k < nbCapt; k++)
        {
            if (ptr[col + k * nbCapt] > MIN_SENSOR_VAL)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Picks one rotation for the whole walk by comparing the leftmost loaded column of the first
    /// and last frames that have pressure, so every frame turns the same way.
    /// </summary>
    public static void RedresseListeCarto(List<CartoInfoData> cartoInfoDatas) {        
        // Changer l'orientation
        int startIndex = 0;
        int endIndex = cartoInfoDatas.Count - 1;

        for(int i = 0; i < cartoInfoDatas.Count; i++) {
            if(cartoInfoDatas[i].DernTrame_val_max > 0) {
                startIndex = i;
                break;
            }
        }
        for(int i = cartoInfoDatas.Count - 1; i >= 0; i--) {
            if(cartoInfoDatas[i].DernTrame_val_max > 0) {
                endIndex = i;
                break;
            }
        }

        byte[] coinHGFirst = cadredata(cartoInfoDatas[startIndex].DernTrame_Tableau);
        byte[] coinHGLast = cadredata(cartoInfoDatas[endIndex].DernTrame_Tableau);

        int rotation = 90; // droite

        // Sens de rotation
        if(coinHGFirst[0] > coinHGLast[0]) {
            rotation = -90;
        }

        for(int i = 0; i < cartoInfoDatas.Count; i++)
        {
            RotateFrame(cartoInfoDatas[i], rotation);
        }
    }

    /// <summary>
    /// Swaps the table's dimensions; a 2x3 table becomes 3x2. At +90, cell (0,0) moves to (2,0); at
    /// -90 it moves to (0,1).
    /// </summary>
    public static void RotateFrame(CartoInfoData f, int rotation) {

        byte[,] newTab = new byte[f.DernTrame_Tableau.GetLength(1), f.DernTrame_Tableau.GetLength(0)];
        if(rotation == 90) {
            for(int i = 0; i < f.DernTrame_Tableau.GetLength(0); i++) {        
                for(int j = 0; j < f.DernTrame_Tableau.GetLength(1); j++) {
                    newTab[f.DernTrame_Tableau.GetLength(1)-1-j,i] = f.DernTrame_Tableau[i,j];
                }
            }
        } 
        else if(rotation == -90) {
            for(int i = 0; i < f.DernTrame_Tableau.GetLength(0); i++) {        
                for(int j = 0; j < f.DernTrame_Tableau.GetLength(1); j++) {
                    newTab[j,f.DernTrame_Tableau.GetLength(0)-1-i] = f.DernTrame_Tableau[i,j];
                }
            }
        }
        f.DernTrame_Tableau = newTab;  
        // Mis a jour des tailles X et Y
        if(rotation == 90 || rotation == -90) {
            // Byte sizes, so each dimension must stay at or below 255.
            f.SizeY = (byte)f.DernTrame_Tableau.GetLength(0);
            f.SizeX = (byte)f.DernTrame_Tableau.GetLength(1);
        }
    }

    /// <summary>
    /// Builds square frames that hold both feet. The left foot is placed lower, and the right foot
    /// sits at the top, overlapping the left vertically by 20% of its own height.
    /// </summary>
    public static List<CartoInfoData> mixFoot(List<CartoInfoData> CartosGauche, List<CartoInfoData> CartosDroit) {
        byte[] cadreG = cadredata(CartosGauche[0].DernTrame_Tableau);
        byte[] cadreD = cadredata(CartosDroit[0].DernTrame_Tableau);

        List<CartoInfoData> cartoInfoOrigin = new List<CartoInfoData>();
        
         // Parametres de cadrages
        float PourcentHautDroit = 0.2f;
        // The right foot starts 30% of the left count before the left sequence ends. With 50 left
        // frames this is 15, and the first right frame lands on image 34 of 49.
        int pourcent_startPtDroit = (int)(0.3f * CartosGauche.Count);
        int espaceGD = 5;    

        // cadre droit
        int DecalBas = (int)  ( PourcentHautDroit * (cadreD[3]-cadreD[2]));
    
        // Bounding widths of both feet plus a 5-column gap and a 2-cell margin; the canvas side is
        // the larger of width and height.
        int g_taille_x 	= (cadreG[1]-cadreG[0])  + (cadreD[1]-cadreD[0])	+ 2 + espaceGD ; // taille x de l'image
        int g_taille_y 	= (cadreG[3]-cadreG[2]) + (cadreD[3]-cadreD[2]) + 2 - DecalBas ; // taille y de l'image
        // Prendre la plus grande taille
        int taille_img 	= g_taille_y;
        if(g_taille_x  > g_taille_y) {
            taille_img = g_taille_x; 
        }
        
        int indexCartoND = CartosGauche.Count - 1 - pourcent_startPtDroit;
        // Half the width/height difference, used to centre the content horizontally when the height
        // is the larger. For example, height 40 and width 30 give 5; a larger width gives 0.
        int decalageX = Math.Max(g_taille_y -  g_taille_x, 0)/2;
        int decalageY = (cadreD[3]-cadreD[2]) - cadreG[2] - DecalBas;
        // The right foot's first column comes espaceGD columns after the left foot's last one.
        int decale = decalageX + cadreG[1] - cadreG[0] + espaceGD;
        for (int icar = 1; icar < CartosGauche.Count; icar++)
        {
            byte[,] fusionFrame = new byte [taille_img,taille_img];
            for(int xarray = cadreG[0]; xarray <= cadreG[1]; xarray++) {
                for(int yarray = cadreG[2]; yarray <= cadreG[3]; yarray++)
                {
                    // Gauche On decale sur Y
                    fusionFrame[yarray + decalageY, decalageX + xarray - cadreG[0]] = CartosGauche[icar].DernTrame_Tableau[yarray,xarray];
                }
            }
            cartoInfoOrigin.Add(new CartoInfoData {DernTrame_Tableau = fusionFrame});
        }
        
        for (int icar = 1; icar < CartosDroit.Count; icar++)
        {
            byte[,] fusionFrame;
            // Overlapping right frames are drawn into the left image already in the list, which
            // changes it in place.
            if(indexCartoND < cartoInfoOrigin.Count)  // Si l'index est plus petit que le nombre d'image gauche qui n'as pas ete pris en couple
                fusionFrame = cartoInfoOrigin[indexCartoND].DernTrame_Tableau;
            else // Si l'index est plus grand que le nombre d'image gauche qui n'as pas ete pris en couple
                fusionFrame = new byte [taille_img,taille_img];
            for(int xarray = cadreD[0]; xarray <= cadreD[1]; xarray++){
                for(int yarray = cadreD[2]; yarray <= cadreD[3]; yarray++)
                {
                    fusionFrame[yarray - cadreD[2], xarray - cadreD[0] + decale] = CartosDroit[icar].DernTrame_Tableau[yarray,xarray];
                }
            }
            if(indexCartoND >= cartoInfoOrigin.Count) // Si l'index est plus grand que le nombre d'image gauche qui n'as pas ete pris en couple 
                cartoInfoOrigin.Add(new CartoInfoData {DernTrame_Tableau = fusionFrame});
            indexCartoND ++;
        }
        return cartoInfoOrigin;
    }
    /// <summary>
    /// Returns the bounding box of non-zero cells as {first column, last column, first row, last
    /// row}. The loops use byte indices, so dimensions must be below 256.
    /// </summary>
    public static byte[] cadredata(byte [,] matrice)
    {
        byte colonneMin = ((byte) matrice.GetLength(1));
        byte colonneMax = 0;
        byte ligneMin = ((byte) matrice.GetLength(0));
        byte ligneMax = 0;

        for(byte x = 0; x < matrice.GetLength(0); x++){
            for(byte y = 0; y < matrice.GetLength(1); y++){
                if(matrice[x,y] > 0) {
                    if(x < ligneMin) { ligneMin = x; }
                    if (y < colonneMin) { colonneMin = y; }
                    if(x > ligneMax) { ligneMax = x; }
                    if (y > colonneMax) { colonneMax = y; }
                }
            }
        }
        return new byte[] {colonneMin,colonneMax,ligneMin,ligneMax};
    }


}
