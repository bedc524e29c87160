using UnityEngine;

/// <summary>
/// Only turns the pressure renderer on.
/// </summary>
public class pressureActive : MonoBehaviour
{
    public Renderer lapression;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
    public void ActiveAndStopPress()
    {
        lapression.enabled = true;
    }
}
