using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using System.Text;

using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using System.IO.Compression;

#if UNITY_ANDROID  
using UnityEngine.Android;
#endif



using UnityEngine;

public static class ExportData
{
    private const string JSON_FILENAME = "ClientsDataExported.json";

    private static string adresscomplete;

    // Android  ------------

    public static string GetInternalStoragePath()
    {

            return Path.Combine(Application.dataPath, "Custom");


    }

    public static string GetExternalStoragePath(bool mcretailFolder = false)
    {

        return   Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    }

    public static void exportJsonTodownload(string originfile)
    {
        string destinationFolder = GetExternalStoragePath(true);

        if (!string.IsNullOrEmpty(destinationFolder))
        {
            System.IO.Directory.CreateDirectory(destinationFolder);
            System.IO.File.Copy(originfile, Path.Combine(destinationFolder, JSON_FILENAME), true);
        }

    }


    public static void exportCSVTodownload()
    {
 
        // A missing, empty or unreadable data file gives no client.
        List<DataClientExportObj> liste_data_file = (chargerJson(Path.Combine(Path.Combine(Application.dataPath, "Data"), "ClientsData.json")).Result ?? new DataClientExportObj[0]).ToList();

        string destinationFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

        var filePath = Path.Combine(destinationFolder, "ClientsDataExported.csv");

        using (TextWriter writer = new StreamWriter(filePath))
        {
            foreach (var monClient in liste_data_file)
            {
                writer.WriteLine(monClient.Name + "," + monClient.FirstName + "," + monClient.Genre + "," + monClient.Mail + "," + monClient.FootWidth + "," + monClient.Length + "," + monClient.Weight + "," + monClient.ShoeSize);
            }
        }

    }



    public static string saveclient()
    {
        string retour_save;

        string filePath = Path.Combine(GetExternalStoragePath(false), JSON_FILENAME);
        adresscomplete = filePath;

        retour_save = CompleteJsonDernierClient(filePath);

        return adresscomplete + " | " + retour_save;


    }

   

    private static string CompleteJsonDernierClient(string fileaddress)
    {
        string retour = "";
        try
        {
            
        string monjson = JsonUtility.ToJson(CreateDernierClient());

        List<string> data_file = new List<string>();

        if (!System.IO.File.Exists(fileaddress))
        {
            data_file.Add("{\"Items\":["+ monjson);
        }
        else
        {
            data_file = System.IO.File.ReadAllLines(fileaddress).ToList();
            data_file = data_file.GetRange(0, data_file.Count-1);
            data_file.Add("," + monjson);
        }
            
        

        
        data_file.Add("]}");
        System.IO.File.WriteAllLines(fileaddress, data_file.ToArray<string>());
            retour = "file write ok";
        }
        catch (Exception e)
        {
            retour = e.ToString();
        }

        return retour;
    }

    private static void LoadEtAjoutDernierClient(string fileaddress)
    {

        List<DataClientExportObj> tet = (chargerJson(adresscomplete).Result ?? new DataClientExportObj[0]).ToList();
        if (tet==null)
        {
            tet = new List<DataClientExportObj>();
        }

        DataClientExportObj dernierclient = CreateDernierClient();

        tet.Add(dernierclient);

        SaveDernierClient(tet.ToArray());
    }

    private static DataClientExportObj CreateDernierClient()
    {

        DataClientExportObj dernierclient = new DataClientExportObj();

        dernierclient.FirstName = SaveData.Instance.prenom;
        dernierclient.Name = SaveData.Instance.nom;
        dernierclient.Mail = SaveData.Instance.adresse_mail;
        
        dernierclient.Weight = SaveData.Instance.poids.ToString();
        dernierclient.Length = SaveData.Instance.taille.ToString();
        dernierclient.FootWidth = SaveData.Instance.FootWidth.ToString();
        dernierclient.RecoSemelle = SaveData.Instance.TypePied2.ToString();
        dernierclient.Genre = SaveData.Instance.sexe2;

        if (SaveData.Instance.StaticFrame.DernTrame_Tableau != null)
        {
            dernierclient.PresureMap = Array2DToBase64String(SaveData.Instance.StaticFrame.DernTrame_Tableau);
        }


        if (SaveData.Instance.DynamicFrameListG != null && SaveData.Instance.DynamicFrameListD != null)
        {
            foreach (var framecurent in SaveData.Instance.DynamicFrameListG)
            {
                if (framecurent.DernTrame_Tableau != null)
                {
                    dernierclient.AnimDynPressureLeft = dernierclient.AnimDynPressureLeft + Array2DToBase64String(framecurent.DernTrame_Tableau) + ";";
                }
            }
            foreach (var framecurent in SaveData.Instance.DynamicFrameListD)
            {
                if (framecurent.DernTrame_Tableau != null)
                {
                    dernierclient.AnimDynPressureRight = dernierclient.AnimDynPressureRight + Array2DToBase64String(framecurent.DernTrame_Tableau) + ";";
                }
            }
        }

        return dernierclient;
    }


    private async static Task<bool> SaveDernierClient(DataClientExportObj[] lesclients)
    {

        var json = JsonHelper.ToJson(lesclients);

        File.WriteAllText(adresscomplete, json);

        return true;
    }


    private async static Task<DataClientExportObj[]> chargerJson(string adresscomplete)
    {
        var json = await Load(adresscomplete);

        if (!string.IsNullOrEmpty(json))
        {
            return JsonHelper.FromJson<DataClientExportObj>(json);
        }
        else
        {
            return null;
        }
    }



    public async static Task<string> Load(string fileAddress)
    {
        try
        {
            
            
                string readText = File.ReadAllText(fileAddress);


                return readText;
            

        }
        catch (Exception)
        {
        }

        return string.Empty;
    }


    [System.Serializable]
    public class DataClientExportObj
    {
        public string Name;
        public string FirstName;
        public string Length;
        public string Weight;
        public string Mail;
        public string PresureMap;

        public string RecoSemelle;
        public string ShoeSize;
        public string FootWidth;
        public string Genre;

        public string AnimDynPressureLeft = "";
        public string AnimDynPressureRight = "";
        

    }


    public static class JsonHelper
    {
        public static T[] FromJson<T>(string json)
        {
            Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>>(json);
            return wrapper.Items;
        }

        public static string ToJson<T>(T[] array)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper);
        }

        public static string ToJson<T>(T[] array, bool prettyPrint)
        {
            Wrapper<T> wrapper = new Wrapper<T>();
            wrapper.Items = array;
            return JsonUtility.ToJson(wrapper, prettyPrint);
        }

        [System.Serializable]
        private class Wrapper<T>
        {
            public T[] Items;
        }
    }




    public static string Base64Encode(string plainText)
    {
        var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
        return System.Convert.ToBase64String(plainTextBytes);
    }


    public static string Array2DToBase64String(byte[,] matrix)
    {
        byte colonneMin = ((byte)matrix.GetLength(1));
        byte colonneMax = 0;
        byte ligneMin = ((byte)matrix.GetLength(0));
        byte ligneMax = 0;

        for (byte x = 0; x < matrix.GetLength(0); x++)
        {
            for (byte y = 0; y < matrix.GetLength(1); y++)
            {
                if (matrix[x, y] > 0)
                {
                    if (x < ligneMin) { ligneMin = x; }
                    if (y < colonneMin) { colonneMin = y; }
                    if (x > ligneMax) { ligneMax = x; }
                    if (y > colonneMax) { colonneMax = y; }
                }
            }
        }

        byte lenx = (byte)(colonneMax - colonneMin + 1);
        byte leny = (byte)(ligneMax - ligneMin + 1);

        byte[] rectangleTab = new byte[lenx*leny + 4];
        rectangleTab[0] = colonneMin;
        rectangleTab[1] = colonneMax;
        rectangleTab[2] = ligneMin;
        rectangleTab[3] = ligneMax;


        int comptindex = 4;
        for (int xarray = ligneMin; xarray <= ligneMax; xarray++)
        {
            for (int yarray = colonneMin; yarray <= colonneMax; yarray++)
            {
                rectangleTab[comptindex] = matrix[xarray, yarray];
                comptindex++;
            }
        }
        return Convert.ToBase64String(rectangleTab);

    }

    public static byte GetMax(byte[,] matrice)
    {
        byte max = 0;
        for (int icar = 0; icar < matrice.GetLength(0); icar++)
        {
            for (int jcar = 0; jcar < matrice.GetLength(1); jcar++)
            {
                if (matrice[icar, jcar] > max)
                {
                    max = matrice[icar, jcar];
                }
            }
        }
        return max;
    }



    public static byte[,] Base64StringToArray2D(string dataserial, int nblignetot, int nbcoltot)
    {

        byte[] conversionarrayread = Convert.FromBase64String(dataserial);
        byte colonneMin = conversionarrayread[0];
        byte colonneMax = conversionarrayread[1];
        byte ligneMin = conversionarrayread[2];
        byte ligneMax = conversionarrayread[3];

        byte[,] formaArray = new byte[nblignetot, nbcoltot];        

        int comptindex = 4;
        for (byte xarray = ligneMin; xarray <= ligneMax; xarray++)
        {
            for (byte yarray = colonneMin; yarray <= colonneMax; yarray++)
            {
                formaArray[xarray, yarray] = conversionarrayread[comptindex];
                comptindex++;
            }
        }

        return formaArray;
    }

    public static bool QuickReadZip(string destinationZipFullPath, string fileToUnZip, string password = "")
    {
        bool retour = false;

        try
        {
            if (File.Exists(fileToUnZip))
            {
                int size = 2048 * 128;

                using (FileStream fileStreamIn = File.OpenRead(fileToUnZip))
                {
                    ICSharpCode.SharpZipLib.Zip.ZipFile zipInStream = new ICSharpCode.SharpZipLib.Zip.ZipFile(fileStreamIn);

                    if (!string.IsNullOrEmpty(password))
                    {
                        zipInStream.Password = password;
                    }


                    foreach (ZipEntry item in zipInStream)
                    {
                        string outPath = Path.GetFullPath(Path.Combine(destinationZipFullPath, item.Name));
                        if (!IsInsideFolder(destinationZipFullPath, outPath))
                        {
                            continue;
                        }
                        // Folders of the archive are made, with those above each file.
                        Directory.CreateDirectory(Path.GetDirectoryName(outPath));
                        if (item.IsDirectory)
                        {
                            continue;
                        }

                        using (FileStream fileStreamOut = File.Create(outPath))
                        {

                            if (item.Size > 0)
                            {
                                System.IO.Stream inStream = zipInStream.GetInputStream(item);

                                byte[] buffer = new byte[size];
                                int readSize;
                                while ((readSize = inStream.Read(buffer, 0, size)) > 0)
                                {
                                    fileStreamOut.Write(buffer, 0, readSize);
                                    fileStreamOut.Flush();
                                }
                            }

                        }
                    }
                }
                retour = true;
            }
        }
        catch (Exception)
        {
        }
        return retour;
    }

    private static bool IsInsideFolder(string baseFolder, string fullPath)
    {
        string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
        if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
        {
            root += Path.DirectorySeparatorChar;
        }
        return fullPath.StartsWith(root, StringComparison.Ordinal);
    }

    public static string Base64Encode(byte[] bytesarray)
    {
        return Convert.ToBase64String(bytesarray);
    }

    public static string Base64Decode(string base64EncodedData)
    {
        var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
        return System.Text.Encoding.UTF8.GetString(base64EncodedBytes, 0, base64EncodedBytes.Length);
    }
}
