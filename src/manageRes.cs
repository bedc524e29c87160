/*
 * Loads the distributor customisation at startup and provides small file and download helpers.
 * initResources unpacks the distributor archive from external storage into the internal path and
 * deletes it once extracted. InitCustomApp then tries to configure SettingsGlob from the unpacked
 * CustomInfo.txt and its language file. If that fails, it falls back to the built-in Custominfo
 * resource and fixed distributor values. Any exception falls back further to a fixed scene order
 * and the English text table. Both paths use the same Load* parsers for key|value lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
using ICSharpCode.SharpZipLib.Zip;

public class manageRes : MonoBehaviour
{
    static manageRes instance;

    /// <summary>
    /// Lazily creates a GameObject with this component on first use. Awake does not register the
    /// component, so a manageRes placed in a scene is not what Instance returns.
    /// </summary>
    public static manageRes Instance
    {
        get
        {
            return instance ?? (instance = new GameObject("manageRes").AddComponent<manageRes>());
        }
    }

    /// <summary>
    /// Archive name that both initResources and manageBackOffice look for in external storage.
    /// </summary>
    public const string CustZipName = "McretailCustomDistri2.zip";
    void Awake()
    {
    }
    public static void initResources()
    {
        // Get Custom app zip
        string extpath = ExportData.GetExternalStoragePath(false);

        //Get Internal path
        string intpath = ExportData.GetInternalStoragePath();

        try
        {

            Directory.CreateDirectory(intpath);

            if (!string.IsNullOrEmpty(extpath))
            {
                string Pathtocustzip = Path.Combine(extpath, CustZipName);
                // The archive is deleted only after a successful extraction, so an archive that
                // fails to unpack stays for the next start.
                if (ExportData.QuickReadZip(intpath, Pathtocustzip, "ZIP_PASSWORD_PLACEHOLDER"))
                {
                    File.Delete(Pathtocustzip);
                }
            }
            // Runs even when no archive was found, so files unpacked on an earlier start are
            // reused.
            bool AppCustomInit = InitCustomApp(intpath);

            // The fallback keeps the scene order and text file named in the bundled Custominfo
            // resource, but marks the customisation invalid.
            if (!AppCustomInit)
            {
                List<string> Info = LoadCustInfoAsset("Custominfo");
                SettingsGlob.Instance.sceneOrder = LoadSceneOrder(Info);
                string NomDico = LoadTextLangFileName(Info);
                SettingsGlob.Instance.TextTable = TextTranslateManager.LoadLanguageAsset(NomDico);
                SettingsGlob.Instance.Distributor = 35;
                SettingsGlob.Instance.DistriGUID = "DISTRIBUTOR_GUID_PLACEHOLDER";
                SettingsGlob.Instance.DistPWD = "distributor_password_placeholder";
                SettingsGlob.Instance.DistCustomValid = false;
            }
        }
        catch
        {
            // Any throw in the block lands here, including a missing Custominfo resource or an
            // unreadable scene order. The scene order becomes 0 to 7 and the English table is
            // loaded.
            Debug.Log("crash access file");
            SettingsGlob.Instance.sceneOrder = new int[8] { 0, 1, 2, 3, 4, 5, 6, 7 };
            SettingsGlob.Instance.TextTable = TextTranslateManager.LoadLanguageAsset("Lang_mc_en");
            SettingsGlob.Instance.Distributor = 35;
            SettingsGlob.Instance.DistriGUID = "DISTRIBUTOR_GUID_PLACEHOLDER";
            SettingsGlob.Instance.DistPWD = "distributor_password_placeholder";
            SettingsGlob.Instance.DistCustomValid = false;
        }
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// Loads a TextAsset from Resources and splits it into lines. If the asset is missing,
    /// mytextasset is null and the .text access throws.
    /// </summary>
    public static List<string> LoadCustInfoAsset(string assettextname)
    {
        List<String> lines = new List<String>();

        TextAsset mytextasset = (TextAsset)UnityEngine.Resources.Load(assettextname, typeof(TextAsset));


        using (StringReader reader = new StringReader(mytextasset.text))
        {
            string sLine;

            while ((sLine = reader.ReadLine()) != null)
            {
                lines.Add(sLine);
            }
        }

        return lines;
    }
    /// <summary>
    /// Each line is trimmed and split on '|'. The first field is matched case-insensitively as the
    /// key, the second field is the value, and any extra fields are ignored. A later matching line
    /// overwrites an earlier one, and null is returned when none matches. Example:
    /// 'TextFile|Lang_mc_fr' gives 'Lang_mc_fr'.
    /// </summary>
    public static string LoadTextLangFileName(List<string> orderlist)
    {
        string texfilename = null;
        foreach (String currentline in orderlist)
        {
            String[] curinfo = currentline.Trim().Split('|');
            if (curinfo.Length > 1)
            {
                String curparam = curinfo[0];
                String curvalue = curinfo[1];

                if (curparam.ToLower().Equals("textfile"))
                {

                    texfilename = curvalue;
                }
            }
        }
        return texfilename;
    }

    /// <summary>
    /// Same key|value rule as LoadTextLangFileName, for the key mdp.
    /// </summary>
    public static string LoadDistriPWD(List<string> orderlist)
    {
        string valeur = null;
        foreach (String currentline in orderlist)
        {
            String[] curinfo = currentline.Trim().Split('|');
            if (curinfo.Length > 1)
            {
                String curparam = curinfo[0];
                String curvalue = curinfo[1];

                if (curparam.ToLower().Equals("mdp"))
                {
                    valeur = curvalue;
                }
            }
        }
        return valeur;
    }
    /// <summary>
    /// Same key|value rule as LoadTextLangFileName, for the key distributeurid.
    /// </summary>
    public static string LoadDistriID(List<string> orderlist)
    {
        string valeur = null;
        foreach (String currentline in orderlist)
        {
            String[] curinfo = currentline.Trim().Split('|');
            if (curinfo.Length > 1)
            {
                String curparam = curinfo[0];
                String curvalue = curinfo[1];

                if (curparam.ToLower().Equals("distributeurid"))
                {
                    valeur = curvalue;
                }
            }
        }
        return valeur;
    }
    /// <summary>
    /// Every sceneorder line appends its comma-separated numbers, so 'sceneorder|0,2,1' gives [0,
    /// 2, 1]. A non-numeric entry makes Convert.ToInt32 throw FormatException to the caller, and no
    /// matching line gives an empty array.
    /// </summary>
    public static int[] LoadSceneOrder(List<string> orderlist)
    {
        List<int> order = new List<int>();
        foreach (String currentline in orderlist)
        {
            String[] curinfo = currentline.Trim().Split('|');
            if (curinfo.Length > 1)
            {
                String curparam = curinfo[0];
                String curvalue = curinfo[1];
                if (curparam.ToLower().Equals("sceneorder"))
                {
                    String[] values = curvalue.Split(',');
                    foreach (String curval in values)
                    {
                        order.Add(System.Convert.ToInt32(curval));
                    }
                }
            }
        }
        return order.ToArray();
    }
    /// <summary>
    /// Returns true only when CustomInfo.txt exists, Shield.CheckIntegrity passes, the scene order
    /// is non-empty and the language file yields at least one entry. Only then are the distributor
    /// values and tables written to SettingsGlob. Any exception is swallowed and gives false.
    /// </summary>
    static bool InitCustomApp(string apppath)
    {

        bool custinit = false;
        try
        {
            string custinfopath = Path.Combine(apppath, "CustomInfo.txt");
            if (File.Exists(custinfopath))
            {
                if (Shield.CheckIntegrity(apppath))
                {
                    List<string> Info = LoadTexte(custinfopath);
                    int[] scname = LoadSceneOrder(Info);
                    if (scname.Length > 0)
                    {

                        string NomDico = LoadTextLangFileName(Info);
                        // The language file is NomDico plus .txt beside CustomInfo.txt; LoadTexte
                        // returns an empty list if it cannot be read.
                        Dictionary<string, string> NewTextTable = TextTranslateManager.LoadLanguage(LoadTexte(Path.Combine(apppath, NomDico + ".txt")));
                        if (NewTextTable != null)
                        {
                            if (NewTextTable.Count > 0)
                            {
                                string iddistrim = LoadDistriID(Info);
                                // The distributor identity comes from Shield reading the unpacked
                                // folder, not from the parsed CustomInfo values.
                                SettingsGlob.Instance.DistriGUID = Shield.getGUID(apppath);
                                SettingsGlob.Instance.Distributor = Shield.getCodeDistri(apppath);
                                SettingsGlob.Instance.DistPWD = Shield.getPWD(apppath);
                                SettingsGlob.Instance.TextTable = NewTextTable;
                                SettingsGlob.Instance.sceneOrder = scname;
                                SettingsGlob.Instance.DistCustomValid = true;

                                custinit = true;
                            }
                        }
                    }
                }
            }

        }
        catch (Exception)
        {
        }
        return custinit;
    }

    void downloadImage(string url, string pathToSaveImage)
    {
        WWW www = new WWW(url);
        StartCoroutine(_downloadImage(www, pathToSaveImage));
    }

    /// <summary>
    /// Yielding the WWW object suspends the coroutine until the download finishes, and the bytes
    /// are saved only when the error string is empty.
    /// </summary>
    IEnumerator _downloadImage(WWW www, string savePath)
    {
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            saveImage(savePath, www.bytes);
        }
        else
        {
            Debug.Log("_downloadImage Error: " + www.error);
        }
    }
    /// <summary>
    /// Creates the target folder first. Write failures are logged as warnings and not rethrown.
    /// </summary>
    void saveImage(string path, byte[] imageBytes)
    {
        //Create Directory if it does not exist
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
        }

        try
        {
            System.IO.File.WriteAllBytes(path, imageBytes);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To Save Data to: " + path.Replace("/", "\\"));
            Debug.LogWarning("Error: " + e.Message);
        }
    }

    /// <summary>
    /// Reads a file line by line with the system default encoding. On any error it returns the
    /// lines read so far, so a missing file yields an empty list.
    /// </summary>
    public static List<String> LoadTexte(string path)
    {
        List<String> lines = new List<String>();
        try
        {
            string line;
            StreamReader file = new StreamReader(path, Encoding.Default);
            using (file)
            {
                do
                {
                    line = file.ReadLine();


                    if (line != null)
                    {
                        lines.Add(line);
                    }

                } while (line != null);
                file.Close();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("{0}\n", ex.Message);
        }
        return lines;
    }
    /// <summary>
    /// Returns null when the folder is missing or reading fails. A missing file is logged, then
    /// File.ReadAllBytes throws and the catch leaves bytes null.
    /// </summary>
    public byte[] loadImage(string path)
    {

        byte[] bytes = null;
        if (!Directory.Exists(Path.GetDirectoryName(path)))
        {
            Debug.LogWarning("Directory does not exist");
            return null;
        }

        if (!File.Exists(path))
        {
            Debug.Log("File does not exist");
        }

        try
        {
            bytes = File.ReadAllBytes(path);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Failed To Load Data from: " + path.Replace("/", "\\"));
            Debug.LogWarning("Error: " + e.Message);
        }
        return bytes;
    }
    public void updateImages()
    {

        string url = "http://photos.example/photos/DSCF0033.JPG";
        Debug.Log("update image");
        // The saved file takes its name from the last path segment of the URL and goes under
        // Images in SettingsGlob.gDataPath.
        string saveToImagePath = Path.Combine(SettingsGlob.Instance.gDataPath, "Images", Path.GetFileName(url));
        downloadImage(url, saveToImagePath);

    }
}
