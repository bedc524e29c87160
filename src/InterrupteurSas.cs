using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InterrupteurSas : MonoBehaviour
{
    private Animator lanimator;

    public float VitRotationX;
    public float VitRotationY;
    public float VitRotationZ;
    public GameObject human;

    [HideInInspector]
    public Renderer pressionRenderer;

    [HideInInspector]
    public GameObject humanandpression;
    public GameObject plate;

    [HideInInspector]
    public bool stopCollider = false;

    public bool demitour = false;
    public bool tourner = false;
    public int CoteRotation = 0;
    private float lerpDuration = 0.6f;
    private bool rotating = false;
    private bool gotrig = false;
    // Start is called before the first frame update
    void Start()
    {
        
        lanimator = human.GetComponent<Animator>();
        // The animation's root motion moves the human, so position follows the clips.
        lanimator.applyRootMotion = true;

    }

    // Update is called once per frame
    void Update()
    {
        // The rotating flag stops a new coroutine from starting each frame while a turn is in
        // progress.
        if (tourner && !rotating)
        {
            StartCoroutine(Rotate180(human));
        }
        // The "go" trigger fires on the first Update after a turn finishes.
        if (!rotating && gotrig)
        {
            gotrig = false;
            lanimator.SetTrigger("go");
        }
    }

    /// <summary>
    /// Turns the object 180 degrees over lerpDuration seconds, then snaps to the exact target so
    /// the result does not drift.
    /// </summary>
    IEnumerator Rotate180(GameObject lhumain)
    {
        rotating = true;
        float timeElapsed = 0;

        

        // We save the current rotation as the start rotation
        Quaternion startRotation = lhumain.transform.rotation;

        

        Quaternion targetRotation = lhumain.transform.rotation * Quaternion.Euler(0, 180, 0);

        // we lerp over the duration
        while(timeElapsed < lerpDuration)
        {            
            // The rotation will be a % from start to target
            lhumain.transform.rotation = Quaternion.Slerp(startRotation, targetRotation, timeElapsed/lerpDuration);
           
            timeElapsed += Time.deltaTime;

            // and wait for the next rendered frame
            yield return null;
        }

        // To avoid small errors we finally set the object to the target rotation 
       
        lhumain.transform.rotation = targetRotation;
        
        tourner = false;
        rotating = false;
        gotrig = true;
    }

    /// <summary>
    /// Reacts only when stopCollider is set; both branches fire the same "stop" trigger.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (stopCollider==false)
        { 
                           
        }
        else
        {

            if (demitour == true)
            {
                lanimator.SetTrigger("stop");
            }
            else
            {

                lanimator.SetTrigger("stop");
            }
        }

    }

}
