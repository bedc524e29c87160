/*
 * Input field that, when selected, shows its text in bold and registers itself as the target of
 * the on-screen keyboard, which it finds by name at Start.
 */
using System.Xml.Serialization;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using UnityEngine.SceneManagement;

public class MyInputField : InputField
{
    private MyInputField m_InputField;
    private KeyboardScript lescriptkeyboard;
    protected override void Start()
    {
        base.Start();
        m_InputField = gameObject.GetComponent<MyInputField>();
        // An object named OnScreenKeyboard with a KeyboardScript must exist when Start runs.
        lescriptkeyboard = GameObject.Find("OnScreenKeyboard").GetComponent<KeyboardScript>();
    }

    public void Update()
    {


    }

    public override void OnSelect(BaseEventData eventData)
    {
        base.OnSelect(eventData);
        m_InputField.textComponent.fontStyle = FontStyle.Bold;
        lescriptkeyboard.TextField = m_InputField;
    }

}
