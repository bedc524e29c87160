/*
 * Polls a pressure plate through the native MediCapteurs library and publishes each reading as a
 * CartoInfoData on CartoInfo.Instance. ConnectAndStart runs ConnectStart on a new thread, which
 * initialises the device, retrying once after a release and a 3.1 s wait. StartStatic then starts
 * continuous acquisition and a System.Timers timer. Each tick reads a 40 x 40 byte frame, reshapes
 * it to a grid, computes the centre of pressure and the left/right sums, and swaps the new object
 * in. StopStatic halts the timer and acquisition, and can also release the library.
 */
using System.Threading;
using UnityEngine;
using Mclink_wrapper;
using TMPro;
using System;
using System.Timers;

public class UsbMclibConnect : MonoBehaviour
{
    /// <summary>
    /// AnalyseCartoInfo ignores cells at or below this value when it looks for the smallest
    /// reading.
    /// </summary>
    public byte SeuilMin = 20;
    private System.Timers.Timer letimer = new System.Timers.Timer();
    private int freqacqu = 15;
    /// <summary>
    /// Raw frame buffer reused by every tick; its 1600 bytes must match nligne x ncol for
    /// DataToData2D.
    /// </summary>
    byte[] lesdata = new byte[40 * 40];
    int nligne = 40;
    int ncol = 40;

    public int errormessage;
    private static UsbMclibConnect _instance;

    public static UsbMclibConnect Instance { get { return _instance; } set { _instance = value; } }

    /// <summary>
    /// Frames read since the last StartStatic; the count is also copied into the indexCarto of each
    /// published frame.
    /// </summary>
    public int nombreTramerecu;
    private int nberreur;
    // 1 while a timer callback reads the plate; a tick that comes meanwhile is skipped.
    private int lectureEnCours;

    void Awake()
    {
        // The first instance becomes the persistent singleton. A later duplicate removes only its
        // own component, not its GameObject.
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
    // Start is called before the first frame update
    void Start()
    {
        // The handler is attached here, but the timer runs only after StartStatic sets its
        // interval and starts it.
        letimer.Elapsed += Letimer_Elapsed;

    }

    /// <summary>
    /// Runs on a timer thread, not the Unity main thread, so only plain data is touched here. One
    /// read at a time, as the callbacks share lesdata and the counters.
    /// </summary>
    private void Letimer_Elapsed(object sender, ElapsedEventArgs e)
    {
        int Error;

        // Exchange sets the flag and returns its previous value, so a tick that finds a read in
        // progress leaves without touching lesdata.
        if (Interlocked.Exchange(ref lectureEnCours, 1) == 1) return;
        Error = MediCapteursDllImport.mcReadPodo(lesdata);
        if (Error < 0)
        {
            nberreur = nberreur + 1;
            // The flag must be cleared on the error path too, otherwise every later tick would
            // return at the guard.
            lectureEnCours = 0;
            return;
        }
        // A fresh object is built for each frame and assigned to CartoInfo.Instance only after the
        // centre of pressure and the sums are filled in. Readers of cartoInfoData therefore get
        // these fields complete; indexCarto is set just after the assignment.
        CartoInfoData cartoData = new CartoInfoData();
        cartoData.initCartoInfoData();
        cartoData.DernTrame_Tableau = DataToData2D(lesdata, nligne, ncol);
        DataToCDP(cartoData);
        AnalyseCartoInfo(cartoData);
        CartoInfo.Instance.cartoInfoData = cartoData;
        nombreTramerecu = nombreTramerecu + 1;
        CartoInfo.Instance.cartoInfoData.indexCarto = nombreTramerecu;
        lectureEnCours = 0;
    }
    /// <summary>
    /// Centre of pressure as a weighted mean with 1-based indexes; an all-zero frame has none, and
    /// both values stay 0.
    /// </summary>
    public void DataToCDP(CartoInfoData cartoData)
    {

        // Example: a frame whose only nonzero cell has value 10 at row 2, column 3 gives CopX =
        // 40/10 = 4 and CopY = 30/10 = 3.
        int rows = cartoData.DernTrame_Tableau.GetLength(0);
        int cols = cartoData.DernTrame_Tableau.GetLength(1);
        int sumX = 0;
        int sumY = 0;
        int sum = 0;

        for (int y = 0; y < rows; y++)
        {
            for (int x = 0; x < cols; x++)
            {
                sumX += cartoData.DernTrame_Tableau[y, x] * (x + 1);
                sumY += cartoData.DernTrame_Tableau[y, x] * (y + 1);
                sum += cartoData.DernTrame_Tableau[y, x];
            }
        }

        if (sum > 0)
        {
            cartoData.CopX = sumX / (float)sum;
            cartoData.CopY = sumY / (float)sum;
        }
    }

    /// <summary>
    /// Copies the flat buffer row by row, so byte k lands at row k / nbcolloc, column k % nbcolloc.
    /// dataloc needs at least nblignloc x nbcolloc bytes.
    /// </summary>
    public byte[,] DataToData2D(byte[] dataloc, int nblignloc, int nbcolloc)
    {
        byte[,] TabMatLoc = new byte[nblignloc, nbcolloc];
        int indexmat = 0;

        for (int iLigne = 0; iLigne < nblignloc; iLigne++)
        {
            for (int iCol = 0; iCol < nbcolloc; iCol++)
            {
                TabMatLoc[iLigne, iCol] = dataloc[indexmat];
                indexmat++;
            }
        }
        return TabMatLoc;
    }
    // Update is called once per frame
    void Update()
    {
    }

    private void ConnectStart()
    {

        MediCapteursDllImport.mcGetParameter(255);
        int retour;
        // Initialisation is tried at most twice, and a negative return means failure. After the
        // second failure, errormessage is set to 1 and acquisition is not started.
        retour = MediCapteursDllImport.mcInitialization(SettingsGlob.Instance.DistriGUID, 17, 1);
        if (retour >= 0)
        {
            retour = MediCapteursDllImport.mcSetParameter(14, 0);
            UnityEngine.Debug.Log("init USB ok");

            StartStatic();

        }
        else
        {
            UnityEngine.Debug.Log("Erreur INIT :" + retour);

            // Before the retry, the library is released and the thread sleeps 3100 ms; this blocks
            // only the worker thread made by ConnectAndStart.
            retour = MediCapteursDllImport.mcRelease();
            UnityEngine.Debug.Log("try release :" + retour);

            Thread.Sleep(3100);
            retour = MediCapteursDllImport.mcInitialization(SettingsGlob.Instance.DistriGUID, 17, 1);
            if (retour >= 0)
            {
                retour = MediCapteursDllImport.mcSetParameter(14, 0);
                UnityEngine.Debug.Log("init USB ok essai 2");

                StartStatic();

            }
            else
            {
                UnityEngine.Debug.Log("Erreur INIT definitive :" + retour);
                errormessage = 1;
            }


        }

    }


    public void ConnectAndStart()
    {
        // Runs the blocking connection, including its 3.1 s retry wait, off the Unity main thread.
        Thread coThread = new Thread(ConnectStart);
        coThread.Start();
    }

    public void StopStatic(bool _disconnect = false)
    {

        // The timer is stopped before acquisition so that no further ticks are scheduled while the
        // device stops. With _disconnect, the library is also released after a 500 ms pause.
        letimer.Stop();
        int retour;
        retour = MediCapteursDllImport.mcStopAcqContinue();
        if (_disconnect)
        {
            Thread.Sleep(500);
            retour = MediCapteursDllImport.mcRelease();
            UnityEngine.Debug.Log("Release Dll " + retour);
        }
    }

    public void StartStatic()
    {
        nberreur = 0;
        nombreTramerecu = 0;

        // 1000 / freqacqu is integer division, so 15 Hz gives a 66 ms interval rather than 66.7
        // ms.
        double interval = 1000 / freqacqu;
        int retour = MediCapteursDllImport.mcStartAcqContinue(40);
        letimer.Interval = System.TimeSpan.FromMilliseconds(interval).TotalMilliseconds;
        letimer.Start();

    }

    private void AnalyseCartoInfo(CartoInfoData cartoData)
    {
        byte maxval = 0;
        byte minval = 254;
        cartoData.sommeD = 0;
        cartoData.sommeG = 0;

        for (int iligne = 0; iligne < cartoData.DernTrame_Tableau.GetLength(0); iligne++)
        {
            for (int icol = 0; icol < cartoData.DernTrame_Tableau.GetLength(1); icol++)
            {
                // Columns left of cartoData.SizeX / 2 add to sommeG and the rest to sommeD, so the
                // split follows SizeX, not the array width.
                if (icol < cartoData.SizeX / 2)
                {
                    cartoData.sommeG += cartoData.DernTrame_Tableau[iligne, icol];
                }
                else
                {
                    cartoData.sommeD += cartoData.DernTrame_Tableau[iligne, icol];
                }
                if (cartoData.DernTrame_Tableau[iligne, icol] > maxval)
                {
                    maxval = cartoData.DernTrame_Tableau[iligne, icol];
                }
                // minval starts at 254 and only values above SeuilMin lower it, so a frame with no
                // cell above that threshold reports 254.
                if ((cartoData.DernTrame_Tableau[iligne, icol] < minval) && (cartoData.DernTrame_Tableau[iligne, icol] > SeuilMin))
                {
                    minval = cartoData.DernTrame_Tableau[iligne, icol];
                }
            }
        }
        cartoData.DernTrame_val_max = maxval;
        cartoData.DernTrame_val_min = minval;
        // For an empty frame, both shares are set to 0 instead of dividing by zero.
        if ((cartoData.sommeD + cartoData.sommeG) > 0)
        {
            cartoData.DernTrame_meanDroit = (float)(cartoData.sommeD / (cartoData.sommeD + cartoData.sommeG));
            cartoData.DernTrame_meanGauche = 1 - cartoData.DernTrame_meanDroit;
        }
        else
        {
            cartoData.DernTrame_meanDroit = 0;
            cartoData.DernTrame_meanGauche = 0;
        }
    }
}
