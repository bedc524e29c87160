using UnityEngine;

/// <summary>
/// Starts, restarts and stops the measures on the plate link that SettingsGlob.RadioType names
/// (Bluetooth, Wi-Fi or USB). The first instance survives scene loads.
/// </summary>
public class ConnexionSelector : MonoBehaviour
{
    private static ConnexionSelector _instance;
    public int nombreTramerecuSelect = 0;
    // The link started by initconnexionAndStart, -1 when none is.
    private int liaisonDemarree = -1;

    public static ConnexionSelector Instance
    {
        get { return _instance; }
        set { _instance = value; }
    }

    void Awake()
    {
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

    public void initconnexionAndStart()
    {
        liaisonDemarree = SettingsGlob.Instance.RadioType;
        switch (SettingsGlob.Instance.RadioType)
        {
            case SettingsGlob.BLUETOOTH:
                BluetoothConnect.Instance.ConnectAndStart();
                break;
            case SettingsGlob.WIFI:
                TCPconnect.Instance.ConnectAndStart();
                break;
            case SettingsGlob.USB:
                UsbMclibConnect.Instance.ConnectAndStart();
                break;
        }
    }

    /// <summary>
    /// Starts the next recording on the link, as the acquisition mode asks.
    /// </summary>
    public void StartMeasure()
    {
        switch (SettingsGlob.Instance.RadioType)
        {
            case SettingsGlob.BLUETOOTH:
                if (SettingsGlob.Instance.AcquisitionMode == SettingsGlob.DYNAMIC)
                {
                    BluetoothConnect.Instance.StartDynamique();
                }
                else
                {
                    BluetoothConnect.Instance.StartStatic();
                }
                break;
            case SettingsGlob.WIFI:
                TCPconnect.Instance.StartAcquisition();
                break;
            case SettingsGlob.USB:
                UsbMclibConnect.Instance.StartStatic();
                break;
        }
    }

    public void StopStatic(bool deco = false)
    {
        switch (SettingsGlob.Instance.RadioType)
        {
            case SettingsGlob.BLUETOOTH:
                BluetoothConnect.Instance.StopStatic(deco);
                break;
            case SettingsGlob.WIFI:
                TCPconnect.Instance.stop_static(deco);
                break;
            case SettingsGlob.USB:
                UsbMclibConnect.Instance.StopStatic(deco);
                break;
        }
    }

    /// <summary>
    /// Closes the link that was started, so that the next start opens the one RadioType now names.
    /// </summary>
    public void ParamConnexion()
    {
        switch (liaisonDemarree)
        {
            case SettingsGlob.BLUETOOTH:
                BluetoothConnect.Instance.disconnect();
                break;
            case SettingsGlob.WIFI:
                TCPconnect.Instance.Deconnecter();
                break;
            case SettingsGlob.USB:
                UsbMclibConnect.Instance.StopStatic(true);
                break;
        }
        liaisonDemarree = -1;
    }
}
