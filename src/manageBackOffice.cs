/*
 * Drives the back-office settings screen. Start fills the plate name, radio toggle and demo toggle
 * from SettingsGlob, hooks the on-screen keyboard to the id field and shows the app version. It
 * then runs DebugFolderPath, which tries to unpack the distributor archive and prints the storage
 * paths. ValidNamePF and QuitApp act only when the id field matches the fixed admin code or the
 * distributor password. ValidNamePF then writes the settings to SettingsGlob and PlayerPrefs and
 * pushes them to ConnexionSelector and BluetoothConnect. Unless the app quits, the screen returns
 * home either way.
 */
using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class manageBackOffice : MonoBehaviour
{
    ChangeScene changeScene;
    InputField inputId;
    InputField inputNom;
    public Text ledebugtext;
    public GameObject Toggledemo;
    public GameObject Togglebluetooth;
    public GameObject Togglewifi;
    public GameObject Toggleusb;
    Toggle checkdemo;
    Toggle checkbluetooth;
    Toggle checkwifi;
    Toggle checkusb;

    // Start is called before the first frame update
    void Start()
    {
        checkdemo = Toggledemo.GetComponent<Toggle>();
        checkbluetooth = Togglebluetooth.GetComponent<Toggle>();
        checkwifi = Togglewifi.GetComponent<Toggle>();
        checkusb = Toggleusb.GetComponent<Toggle>();
        // These objects are looked up by name, so the scene must contain SceneChange, InputId,
        // InputNom, Version and OnScreenKeyboard, or Start throws.
        changeScene = GameObject.Find("SceneChange").GetComponent<ChangeScene>();
        inputId = GameObject.Find("InputId").GetComponent<InputField>();
        inputNom = GameObject.Find("InputNom").GetComponent<InputField>();
        GameObject.Find("Version").GetComponent<TMP_Text>().text = "Version " + Application.version;
        GameObject onscreenkeyboard = GameObject.Find("OnScreenKeyboard");
        KeyboardScript keyScript = onscreenkeyboard.GetComponent<KeyboardScript>();
        keyScript.TextField = inputId;
        inputNom.text = SettingsGlob.Instance.PlateName;
        // Radio codes used here and in ValidNamePF are 0 Bluetooth, 1 Wi-Fi and 3 USB. Any other
        // value leaves the toggles as the scene set them.
        switch (SettingsGlob.Instance.RadioType)
        {
            case 0:
                checkbluetooth.isOn = true;
                break;
            case 1:
                checkwifi.isOn = true;
                break;
            case 3:
                checkusb.isOn = true;
                break;
        }
        if (SettingsGlob.Instance.DemoMode)
        {
            checkdemo.isOn = true;
        }

        DebugFolderPath();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void DebugFolderPath()
    {
        string extpath = ExportData.GetExternalStoragePath(false);
        string intpath = ExportData.GetInternalStoragePath();
        string Debugg = "";
        // The archive check runs outside the try and reports only whether the archive is present
        // in external storage.
        if (File.Exists(Path.Combine(extpath, manageRes.CustZipName)))
        {
            Debugg = Debugg + "Ext custfile found!";
        }
        else
        {
            Debugg = Debugg + "custfile not found!";
        }

        try
        {
            Directory.CreateDirectory(intpath);

            if (!string.IsNullOrEmpty(extpath))
            {
                // Unpacks into the internal path. Unlike manageRes.initResources, this keeps the
                // archive after a successful extraction.
                if (ExportData.QuickReadZip(intpath, Path.Combine(extpath, manageRes.CustZipName), "ZIP_PASSWORD_PLACEHOLDER"))
                {
                    Debugg = Debugg + " | Dezip reussi ";
                }
                else
                {
                    Debugg = Debugg + " | erreur dezip ou pas customzip";
                }
            }
        }
        catch (Exception exc)
        {
            Debugg = Debugg + exc;
        }
        ledebugtext.text = "EXT:" + extpath + " | INT:" + intpath + " | " + Debugg;
    }

    public void LoadCustomFolder()
    {
        // Copies Download/Custom from external storage on Android, or Custom in My Documents
        // elsewhere, into Custom under Application.dataPath, then shows the copy's message.
        string DestCust = Path.Combine(Application.dataPath, "Custom");
        string SourceCust = "";
        if (Application.platform == RuntimePlatform.Android)
        {
            // Android's external storage root is fetched through JNI from android.os.Environment.
            AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
            AndroidJavaObject path = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
            string filesDir = path.Call<string>("getAbsolutePath");
            SourceCust = Path.Combine(Path.Combine(filesDir, "Download"), "Custom");
        }
        else
        {
            SourceCust = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Custom");
        }

        string mess = DirectoryUtils.DirectoryCopy(SourceCust, DestCust, true);
        ledebugtext.text = SourceCust + " | " + DestCust + " | " + mess;
    }


    public void ReadFolderComponent()
    {
        try
        {
            string filesDir = "";
            // Off Android, filesDir stays empty, so Directory.GetFiles throws and the catch shows
            // the exception text instead of a list.
            if (Application.platform == RuntimePlatform.Android)
            {
                AndroidJavaClass jc = new AndroidJavaClass("android.os.Environment");
                AndroidJavaObject path = jc.CallStatic<AndroidJavaObject>("getExternalStorageDirectory");
                filesDir = path.Call<string>("getAbsolutePath");
                filesDir = Path.Combine(Path.Combine(filesDir, "Download"), "Custom");

            }

            string[] lesfichiers = Directory.GetFiles(filesDir);
            string lagliste = "";
            foreach (string lefile in lesfichiers)
            {
                lagliste = lagliste + lefile + ";";
            }

            ledebugtext.text = lagliste;
        }
        catch (Exception exc)
        {
            ledebugtext.text = exc.ToString();
        }

    }

    public void ValidNamePF()
    {

        // The typed id is lower-cased before both comparisons, so DistPWD matches only if it is
        // stored in lower case. An empty DistPWD never matches.
        if (inputId.text.ToLower().Equals("admin_password_placeholder") || (!string.IsNullOrEmpty(SettingsGlob.Instance.DistPWD) && inputId.text.ToLower().Equals(SettingsGlob.Instance.DistPWD)))
        {
            SettingsGlob.Instance.PlateName = inputNom.text;

            // Persisted so the name survives a restart; PlayerPrefs.Save below flushes all three
            // keys.
            PlayerPrefs.SetString("PlateName", inputNom.text);

            // PlayerPrefs gets 0 when the demo toggle is on and 1 when it is off, while
            // SettingsGlob.DemoMode gets the toggle state itself.
            int DemoMode = 1;
            if (checkdemo.isOn)
            {
                DemoMode = 0;
            }
            PlayerPrefs.SetInt("DemoMode", DemoMode);
            int RadioType = 0;
            // Later checks win, so if several toggles are on, USB beats Wi-Fi and Wi-Fi beats
            // Bluetooth. With none on, the code stays 0.
            if (checkbluetooth.isOn)
            {
                RadioType = 0;
            }
            if (checkwifi.isOn)
            {
                RadioType = 1;
            }
            if (checkusb.isOn)
            {
                RadioType = 3;
            }
            SettingsGlob.Instance.RadioType = (byte)RadioType;
            PlayerPrefs.SetInt("RadioType", RadioType);
            PlayerPrefs.Save();
            SettingsGlob.Instance.DemoMode = checkdemo.isOn;

            // Both singletons are optional; each is updated only if it already exists.
            if (ConnexionSelector.Instance != null)
            {
                ConnexionSelector.Instance.ParamConnexion();
            }
            if (BluetoothConnect.Instance != null)
            {
                BluetoothConnect.Instance.PlateName = SettingsGlob.Instance.PlateName;
            }
        }
        // Runs whether or not the id matched, so a wrong code just leaves without saving.
        changeScene.ReturnHome();
    }

    public void QuitApp()
    {
        // Same gate as ValidNamePF: the app quits only with a matching code and otherwise goes
        // home.
        if (inputId.text.ToLower().Equals("admin_password_placeholder") || (!string.IsNullOrEmpty(SettingsGlob.Instance.DistPWD) && inputId.text.ToLower().Equals(SettingsGlob.Instance.DistPWD)))
        {
            Application.Quit();
        }
        else
        {
            changeScene.ReturnHome();
        }

    }

    public void CheckId()
    {

    }
}
