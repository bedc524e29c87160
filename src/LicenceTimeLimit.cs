using UnityEngine;




public class LicenceTimeLimit : MonoBehaviour
{
    public GameObject buttClickNext;
    public GameObject TextObject;
    // Start is called before the first frame update
    void Start()
    {
        Debug.Log("date test");

        // Once the current time is more than one hour past the fixed cutoff, Next is hidden and
        // the expiry message replaces it.
        if (System.DateTime.Now-new System.DateTime(2021, 10, 1) > new System.TimeSpan(1, 0, 0))
        {
            buttClickNext.SetActive(false);
            TextObject.SetActive(true);
            TextObject.GetComponent<UnityEngine.UI.Text>().text = "licence expired... contact distributor";
            Debug.Log("date limit reached");
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
