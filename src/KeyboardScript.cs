using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On-screen keyboard: its keys type into TextField, the field selected last.
/// </summary>
public class KeyboardScript : MonoBehaviour
{
    public InputField TextField;

    public void ToucheCaractere(string caractere)
    {
        TextField.text = TextField.text + caractere;
    }

    public void ToucheRetourArriere()
    {
        if (TextField.text.Length > 0)
        {
            TextField.text = TextField.text.Substring(0, TextField.text.Length - 1);
        }
    }
}
