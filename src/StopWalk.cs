using UnityEngine;

public class StopWalk : MonoBehaviour
{
    public GameObject LeBot;
    public GameObject LanimCam;
    CPC_CameraPath campath;
    moveScript lescriptmove;
    Animator lanimator;
    // Start is called before the first frame update
    void Start()
    {
        campath = LanimCam.GetComponent<CPC_CameraPath>();
        lescriptmove = LeBot.GetComponent<moveScript>();
        lanimator = LeBot.GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {
        // Sets the stop flag every frame while the camera path is at waypoint 1; the Animator is
        // fetched again if it was missing at Start.
        if (campath.GetCurrentWayPoint() == 1)
        {
            if (lanimator == null) lanimator = LeBot.GetComponent<Animator>();
            lanimator.SetBool("arret", true);
        }
    }
}
