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
    /// <summary>
    /// Program calls this before EngineHost.LoadScene(0), so every build index has its builder
    /// before the first load. Indices 2 and 5 share one builder and differ only in the measure
    /// string given.
    /// </summary>
    public static void Register()
    {
        EngineHost.RegisterScene(0, Accueil);
        EngineHost.RegisterScene(1, Client);
        EngineHost.RegisterScene(2, () => MontePlateforme(SettingsGlob.STATIC));
        EngineHost.RegisterScene(3, Affichage);
        EngineHost.RegisterScene(4, Resultat);
        EngineHost.RegisterScene(5, () => MontePlateforme(SettingsGlob.DYNAMIC));
        EngineHost.RegisterScene(6, BackOffice);
    }

    /// <summary>
    /// Adds one component per type, in the order given; with no types it gives a bare object, as
    /// for InfoPanel or balanceFolder. It returns the object, so callers reach the components
    /// through GetComponent.
    /// </summary>
    public static GameObject Obj(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>
    /// Returns the component rather than the object, so a field can be wired in one expression; the
    /// object is reached through .gameObject.
    /// </summary>
    public static T Add<T>(string name) where T : Component => new GameObject(name).AddComponent<T>();

    /// <summary>Every active text that shows something, as "object: text".</summary>
    public static IEnumerable<string> ShownTexts() =>
        from go in EngineHost.Objects
        where go.activeInHierarchy
        let text = go.GetComponent<Text>()?.text ?? go.GetComponent<TMP_Text>()?.text
        where !string.IsNullOrEmpty(text)
        select go.name + ": " + text;

    /// <summary>
    /// The home scene holds the objects later scenes look for. "Connecteur" carries the plate links
    /// and ConnexionSelector, whose first instance keeps its object across loads; MontePlateforme
    /// later finds that object by name.
    /// </summary>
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
        // The licence text starts inactive, so ShownTexts leaves it out until something activates
        // it.
        var licenceText = Add<Text>("LicenceText").gameObject;
        licenceText.SetActive(false);
        var licence = Add<LicenceTimeLimit>("Licence");
        var next = Add<Button>("Next");
        // The same button both starts the slide animation and is handed to the licence as
        // buttClickNext.
        next.onClick.AddListener(slide.startAnimation);
        licence.buttClickNext = next.gameObject;
        licence.TextObject = licenceText;
        Obj("FPS", typeof(FPSDisplay));
        Obj("Keyboard", typeof(keyboaddisable));
        Add<capotMaterialLoad>("Capot").planeGameObject = Add<Renderer>("CapotPlane").gameObject;
    }

    /// <summary>
    /// Every scene but home builds its "SceneChange" object here, adding ChangeScene after any
    /// extra types. It returns the ChangeScene so a scene can call changeSceneSuivante on it.
    /// </summary>
    static ChangeScene SceneChange(params Type[] others) => Obj("SceneChange", others).AddComponent<ChangeScene>();

    /// <summary>
    /// The field's text is a separate Text object, and that Text (not the input field) is returned
    /// and wired into SavingInfo.
    /// </summary>
    static Text Champ(string name)
    {
        var field = Add<MyInputField>(name);
        field.textComponent = Add<Text>(name + "Text");
        return field.textComponent;
    }

    public static void Client()
    {
        SceneChange();
        var saving = Add<SavingInfo>("SavingInfo");
        saving.lenom = Champ("Nom");
        saving.leprenom = Champ("Prenom");
        saving.lemail = Champ("Mail");
        var keyboard = Add<KeyboardScript>("OnScreenKeyboard");
        Add<TextboxSelectKeyboard>("TextboxSelect").lekeyboard = keyboard.gameObject;
        Obj("Keyboard", typeof(keyboaddisable));
        Obj("InfoPanel");
        Add<LoadPanelScript>("LoadPanel");
    }

    /// <summary>Stepping on the plate, for a static measure (2) or a dynamic one (5).</summary>
    public static void MontePlateforme(string mesure)
    {
        SceneChange();
        // The LoadData object is named after the measure string itself.
        var load = new GameObject(mesure).AddComponent<LoadData>();
        load.TypeMesure = mesure;
        // This finds the home scene's "Connecteur" only if that object is still loaded when this
        // scene is built.
        load.leconnecteur = GameObject.Find("Connecteur");
        Obj("Error", typeof(Text), typeof(ErrorManager));
        // A static measure stops here; the feet, the walking figure, the camera path and the
        // detection objects exist only in the dynamic scene.
        if (mesure == SettingsGlob.STATIC)
        {
            Obj("Trigger", typeof(Trigger_monte_plateforme));
            return;
        }
        Obj("PiedG", typeof(Image), typeof(Clignote));
        Obj("PiedD", typeof(Image), typeof(Clignote));
        var human = Obj("Human", typeof(moveScript));
        var animator = human.AddComponent<Animator>();
        animator.AddState("stop", "Arret", 1f, new replace_depart());
        animator.AddState("go", "Marche", 2f, new StopAnim());
        var path = Add<CPC_CameraPath>("Path");
        // With the path's 3 waypoints and 6 seconds, the path is at waypoint 0 before 3 s,
        // waypoint 1 from 3 s (done 0.5 × 2) and waypoint 2 at 6 s, when it stops playing.
        path.playOnStart = 6;
        // Both detection objects get the same figure and the same plate. The plate is whatever
        // object is named "Dynamic" when this scene is built.
        foreach (var name in new[] { "Detection_start", "Detection" })
        {
            var sas = Add<InterrupteurSas>(name);
            sas.human = human;
            sas.plate = GameObject.Find("Dynamic");
        }
        var stop = Add<StopWalk>("StopWalk");
        stop.LeBot = human;
        stop.LanimCam = path.gameObject;
        Add<pressureActive>("Pressure").lapression = Add<Renderer>("PressurePlane");
        Obj("Logo", typeof(Renderer), typeof(LoadTexture));
    }

    public static void Affichage()
    {
        // ChangeScene shares its object with SavingMeasure, which is why the Next handler reaches
        // SavingMeasure through change.GetComponent.
        var change = SceneChange(typeof(TerrainDynamic), typeof(SavingMeasure));
        Obj("Terrain", typeof(Terrain));
        var count = Obj("Text_Count", typeof(TextMeshProUGUI), typeof(sauvegarde_count));
        var animator = count.AddComponent<Animator>();
        // The countdown animator starts disabled. Its states run Count3, Count2, Count1 and then
        // Count0, one second each, and only Count0 also carries SceneSuivanteBehave.
        animator.enabled = false;
        for (int i = 3; i > 0; i--) animator.AddState("activanim", "Count" + i, 1f, new countDown_Phase2());
        animator.AddState("activanim", "Count0", 1f, new countDown_Phase2(), new SceneSuivanteBehave());
        // A dynamic measure has no countdown to show Next and Last: they are shown from the start.
        bool statique = SettingsGlob.Instance.AcquisitionMode == SettingsGlob.STATIC;
        // In dynamic mode the title is empty, so ShownTexts skips it.
        Add<Text>("titrepart1").text = statique ? CustomAndTranslate.Traduire("acquistattitle") : "";
        var next = Obj("Next", typeof(Button));
        next.AddComponent<Image>().enabled = !statique;
        // The mode is read again at click time, unlike statique, which is fixed when the scene is
        // built. The measure is archived before the scene moves forward.
        next.GetComponent<Button>().onClick.AddListener(() =>
        {
            var saving = change.GetComponent<SavingMeasure>();
            if (SettingsGlob.Instance.AcquisitionMode == SettingsGlob.DYNAMIC) saving.ArchiveMeasureDynamic();
            else saving.ArchiveMeasureStatic();
            change.changeSceneSuivante(false);
        });
        var last = Obj("Last", typeof(Button));
        last.AddComponent<Image>().enabled = !statique;
        // Last goes back one place in sceneOrder; from the first place it goes home.
        last.GetComponent<Button>().onClick.AddListener(() => change.changeSceneSuivante(true));
        Add<CPC_CameraPath>("Path");
        Add<SpriteRenderer>("CibleActive").enabled = false;
        Obj("Ciblefixe", typeof(SpriteRenderer));
        Obj("target", typeof(SpriteRenderer));
        // Parenting the four level and text objects under balanceFolder makes them follow it, for
        // example when it is deactivated.
        var balance = Obj("balanceFolder");
        foreach (var name in new[] { "niveauCylindreG", "niveauCylindreD", "baltextG", "baltextD" })
            Obj(name).transform.SetParent(balance.transform);
    }

    public static void Resultat()
    {
        // Kept so GoodBye can be handed the object that holds ChangeScene.
        var change = SceneChange();
        // Type_pied classes a static map only: the foot type is laid out after a static measure.
        if (SettingsGlob.Instance.AcquisitionMode == SettingsGlob.STATIC)
        {
            // ChoixSemelle is added before Type_pied on the same object. The analysis,
            // recommendation and insole picture objects are separate.
            var pied = Obj("TypePied");
            Add<TMP_Text>("AnalyseTxttmp");
            Add<TMP_Text>("RecoTxttmp");
            pied.AddComponent<ChoixSemelle>().imgSemelle = Add<RawImage>("ImgSemelle");
            pied.AddComponent<Type_pied>();
        }
        Add<ExportDataLoader>("Export").ledebugtext = Add<Text>("ExportText");
        Add<GoodByeManagment>("GoodBye").lechangescene = change.gameObject;
    }

    public static void BackOffice()
    {
        SceneChange();
        var office = Add<manageBackOffice>("BackOffice");
        office.ledebugtext = Add<Text>("DebugText");
        office.Toggledemo = Obj("ToggleDemo", typeof(Toggle));
        office.Togglebluetooth = Obj("ToggleBluetooth", typeof(Toggle));
        office.Togglewifi = Obj("ToggleWifi", typeof(Toggle));
        office.Toggleusb = Obj("ToggleUsb", typeof(Toggle));
        // Only InputId gets a text component; InputNom is left without one.
        Obj("InputId", typeof(InputField)).GetComponent<InputField>().textComponent = Add<Text>("InputIdText");
        Obj("InputNom", typeof(InputField));
        Obj("Version", typeof(TMP_Text));
        Obj("OnScreenKeyboard", typeof(KeyboardScript));
    }
}
