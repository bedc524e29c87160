using UnityEngine;
using UnityEngine.UI;

public class TextboxSelectKeyboard : MonoBehaviour
{
    public GameObject lekeyboard;
    private KeyboardScript  lescriptkeyboard;
  
    // Start is called before the first frame update
    void Start()
    {
        lescriptkeyboard = lekeyboard.GetComponent<KeyboardScript>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Points the shared on-screen keyboard at the field that was just selected.
    /// </summary>
    public void ChangeCibleClavier (InputField inputField)
    {
        lescriptkeyboard.TextField = inputField;
    }
}
