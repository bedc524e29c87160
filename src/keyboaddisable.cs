using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens the touch keyboard and immediately hides it at scene start.
/// </summary>
public class keyboaddisable : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        TouchScreenKeyboard keyboard_disable =
           TouchScreenKeyboard.Open("", TouchScreenKeyboardType.Default, false, false, false);
        keyboard_disable.active = false;
    }

    // Update is called once per frame
    void Update()
    {

    }
}
