// The kiosk's scenes as the engine would load them, laid out in code, with the fields that the
// inspector would set. Build indices: 0 home, 1 client details, 2 stepping on the plate (static),
// 3 the measure's display, 4 result and goodbye, 5 stepping on the plate (dynamic), 6 back office.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityStandIn;

public static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(0, Accueil);
    }

    public static GameObject Obj(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    public static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>Every active text that shows something, as "object: text".</summary>
    public static IEnumerable<string> ShownTexts() =>
        from go in EngineHost.Objects
        where go.activeInHierarchy
        let text = go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text
        where !string.IsNullOrEmpty(text)
        select go.name + ": " + text;

    public static void Accueil()
    {
        Obj("Settings", typeof(SettingsGlob), typeof(CartoInfo), typeof(SaveData));
        Obj("Loader", typeof(Loader));
        Obj("Connecteur", typeof(TCPconnect), typeof(SerialPortUtility.SerialPortUtilityPro), typeof(BluetoothConnect),
            typeof(UsbMclibConnect), typeof(ConnexionSelector));
        var changeScene = Add<ChangeScene>("SceneChange");
        var slide = Add<StartSlide>("StartSlide");
        slide.slideImage = Add<Animator>("SlideImage");
        slide.FadeBlack = Add<Animator>("FadeBlack");
        slide._changeScene = changeScene;
        slide.leplayervideo = Add<VideoPlayer>("Video");
        var licenceText = Add<Text>("LicenceText").gameObject;
        licenceText.SetActive(false);
        var licence = Add<LicenceTimeLimit>("Licence");
        licence.buttClickNext = Add<Button>("Next").gameObject;
        licence.TextObject = licenceText;
        Obj("FPS", typeof(FPSDisplay));
        Obj("Keyboard", typeof(keyboaddisable));
        Add<capotMaterialLoad>("Capot").planeGameObject = Add<Renderer>("CapotPlane").gameObject;
    }
}
