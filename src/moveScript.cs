using UnityEngine;

/// <summary>
/// Empty behaviour with an empty public hook.
/// </summary>
public class moveScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
    }
    public void ActiveAndStopPress()
    {

    }
    // Update is called once per frame
    void Update()
    {

    }
    void FixedUpdate()
    {
    }
}
