using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class ScenesTests : KioskTest
{
    [Fact]
    public void ClientDetailsAreSavedWithTheGendersSizeAndTheKeyboardTypesIntoTheFieldSelected()
    {
        Accueil();
        Scene(1, 1);
        var keyboard = Find<KeyboardScript>("OnScreenKeyboard");

        // Selecting Nom points the on-screen keyboard at it, so four keys and a backspace leave
        // Dur.
        Find<MyInputField>("Nom").OnSelect(null);
        foreach (var key in "Durx") keyboard.ToucheCaractere(key.ToString());
        keyboard.ToucheRetourArriere();
        // The keyboard then types a whole string into Prenom at once.
        Find<TextboxSelectKeyboard>("TextboxSelect").ChangeCibleClavier(Find<InputField>("Prenom"));
        keyboard.ToucheCaractere("Ana");
        Find<InputField>("Mail").text = "ana@example.org";
        var saving = Find<SavingInfo>("SavingInfo");
        // Gender 2 is saved as Female. The size of 1.6 and the weight of 60 are not set by the
        // test.
        saving.ChoixDuGenre(2);
        saving.SaveInfoContact();
        Find<LoadPanelScript>("LoadPanel").LoadPanel();

        Assert.Equal(FontStyle.Bold, Find<Text>("NomText").fontStyle);
        Assert.Equal(("Dur", "Ana", "ana@example.org"), (SaveData.Instance.nom, SaveData.Instance.prenom, SaveData.Instance.adresse_mail));
        Assert.Equal(("Female", 1.6f, 60f), (SaveData.Instance.sexe2, SaveData.Instance.taille, SaveData.Instance.poids));
        Assert.Equal(GameObject.Find("InfoPanel").transform, GameObject.Find("Paneltest(Clone)").transform.parent);
    }

    [Fact]
    public void DemoStaticMeasureIsLoadedDrawnCountedDownAndArchived()
    {
        Accueil();
        Scene(2, 2);
        // The demo acquisition moves to scene 3 within nine seconds and sets the position in the
        // order to 3.
        Assert.True(Until(9, () => EngineHost.LoadedScene == 3));
        Assert.Equal(3, SettingsGlob.Instance.curSceneIndex);
        Assert.Equal(180, CartoInfo.Instance.cartoInfoData.DernTrame_val_max);

        // When the countdown ends, Next and Last are both enabled and the count text is empty.
        Assert.True(Until(7, () => Find<Image>("Next").enabled));
        Assert.True(Find<Image>("Last").enabled);
        Assert.Equal("Your footprint is recorded", Find<Text>("titrepart1").text);
        Assert.True(Find<CPC_CameraPath>("Path").IsPlaying());
        Assert.Equal("", Find<TextMeshProUGUI>("Text_Count").text);
        var terrain = Terrain.activeTerrain;
        // The terrain is raised from the frame, with some height above 0.5, and the mask texture
        // has pixels on its middle row 256.
        Assert.Contains(terrain.terrainData.GetHeights(0, 0, 513, 513).Cast<float>(), h => h > 0.5f);
        var texture = (Texture2D)terrain.materialTemplate.GetTexture("_MaskTexture");
        Assert.Contains(Enumerable.Range(0, 512), x => texture.GetPixel(x, 256).a > 0);

        Find<Button>("Next").onClick.Invoke();
        EngineHost.Frame();
        // The archived static frame is the demo's sample map.
        Assert.Equal(MatriceExemple(), SaveData.Instance.StaticFrame.DernTrame_Tableau);
        Assert.Equal(4, EngineHost.LoadedScene);
    }

    [Fact]
    public void DemoDynamicMeasureTakesLeftThenRightAnimatesAndIsArchived()
    {
        KiosqueDynamique();
        Accueil();
        Assert.Equal(new[] { 0, 1, 5, 3, 4 }, SettingsGlob.Instance.sceneOrder);
        Scene(5, 2);
        Assert.True(Find<Clignote>("PiedG").clignoter);

        Assert.True(Until(6, () => CartoInfo.Instance.cartoInfoDataDynGauche.Count > 0));
        EngineHost.Frame();
        // Once the left foot is taken, its marker turns green with alpha 90 and the right one
        // starts blinking.
        Assert.Equal((Color)new Color32(126, 253, 0, 90), Find<Image>("PiedG").color);
        Assert.True(Find<Clignote>("PiedD").clignoter);
        Assert.True(Until(6, () => EngineHost.LoadedScene == 3));
        Assert.True(Find<Image>("Next").enabled && Find<Image>("Last").enabled);
        // A dynamic result has no recorded-footprint title.
        Assert.Equal("", Find<Text>("titrepart1").text);

        EngineHost.Run(0.5);
        Assert.Contains(Terrain.activeTerrain.terrainData.GetHeights(0, 0, 513, 513).Cast<float>(), h => h > 0);
        var image = Terrain.activeTerrain.materialTemplate.GetTexture("_MaskTexture");
        EngineHost.Run(0.3);
        Assert.True(image == null);
        Find<Button>("Next").onClick.Invoke();
        EngineHost.Frame();
        // Seven frames per foot are archived. The result scene of a dynamic measure has no foot
        // type but has the export.
        Assert.Equal(7, SaveData.Instance.DynamicFrameListG.Count);
        Assert.Equal(7, SaveData.Instance.DynamicFrameListD.Count);
        Assert.Equal(4, EngineHost.LoadedScene);
        Assert.Null(GameObject.Find("TypePied"));
        Assert.NotNull(GameObject.Find("Export"));
    }

    [Fact]
    public void ResultShowsTheFootTypeTheInsoleTextsAndPicture()
    {
        Accueil();
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = MatriceExemple();
        Scene(4, 4);

        // The sample map classes as a normal foot, which sets the analysis text, the insole text
        // and the insole picture.
        Assert.Equal(Type_pied.TTypePied.tcNormal, SaveData.Instance.TypePied2);
        Assert.Equal("Your arch is balanced: normal foot", Find<TMP_Text>("AnalyseTxttmp").text);
        Assert.Equal("Comfort insole", Find<TMP_Text>("RecoTxttmp").text);
        Assert.NotNull(Find<RawImage>("ImgSemelle").texture);
    }

    [Fact]
    public void SavingTheClientAppendsToTheJsonInDocumentsAndShowsThePath()
    {
        Accueil();
        SaveData.Instance.nom = "First";
        // Scene 4 writes the client to ClientsDataExported.json in Documents and shows its path.
        Scene(4, 4);
        string file = Path.Combine(Documents, "ClientsDataExported.json");
        Assert.Equal(file + " | file write ok", Find<Text>("ExportText").text);

        SaveData.Instance.nom = "Second";
        // A second visit adds to the Items array rather than replacing it, and the scene goes home
        // within seven seconds.
        Scene(4, 4);
        var items = JsonDocument.Parse(File.ReadAllText(file)).RootElement.GetProperty("Items");
        Assert.Equal(new[] { "First", "Second" }, items.EnumerateArray().Select(i => i.GetProperty("Name").GetString()));
        Assert.True(Until(7, () => EngineHost.LoadedScene == 0));

        ExportData.exportCSVTodownload();
        Assert.Equal("", File.ReadAllText(Path.Combine(Documents, "ClientsDataExported.csv")));
    }

    [Fact]
    public void BackOfficeShowsTheSettingsSavesOnlyWithThePasswordUnpacksAndCopies()
    {
        PlayerPrefs.SetString("PlateName", "P1");
        PlayerPrefs.SetInt("RadioType", SettingsGlob.WIFI);
        // Two files in Documents/Custom, one of them in a subfolder, for LoadCustomFolder to copy.
        Directory.CreateDirectory(Path.Combine(Documents, "Custom", "Images"));
        File.WriteAllText(Path.Combine(Documents, "Custom", "a.txt"), "a");
        File.WriteAllText(Path.Combine(Documents, "Custom", "Images", "b.txt"), "b");
        Accueil();
        // The package is built after the home scene and before the back office, which unpacks it
        // under the data folder's Custom when it opens.
        using (var zip = ZipFile.Open(Path.Combine(Documents, manageRes.CustZipName), ZipArchiveMode.Create))
        {
            zip.CreateEntry("Images/");
            foreach (var name in new[] { "unpacked.txt", "Images/logo.txt" })
                using (var w = new StreamWriter(zip.CreateEntry(name).Open())) w.Write("x");
        }
        Scene(6, 0);
        var office = Find<manageBackOffice>("BackOffice");

        Assert.Equal("P1", Find<InputField>("InputNom").text);
        // Wi-Fi comes from the stored radio type, and demo is on because no DemoMode was stored.
        Assert.True(Find<Toggle>("ToggleWifi").isOn && Find<Toggle>("ToggleDemo").isOn);
        Assert.Equal("Version 1.0", Find<TMP_Text>("Version").text);
        Assert.Contains("Dezip reussi", Find<Text>("DebugText").text);
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Custom", "unpacked.txt")));
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Custom", "Images", "logo.txt")));

        office.LoadCustomFolder();
        Assert.EndsWith("2 files copied", Find<Text>("DebugText").text);
        Assert.True(File.Exists(Path.Combine(Application.dataPath, "Custom", "Images", "b.txt")));

        Find<InputField>("InputNom").text = "P2";
        Find<Toggle>("ToggleUsb").isOn = true;
        Find<Toggle>("ToggleDemo").isOn = false;
        // A wrong password is typed on the keyboard, so nothing is saved and quitting is refused.
        Find<KeyboardScript>("OnScreenKeyboard").ToucheCaractere("wrong");
        office.ValidNamePF();
        office.QuitApp();
        Assert.Equal("P1", PlayerPrefs.GetString("PlateName"));
        Assert.False(Application.quitRequested);

        Find<InputField>("InputId").text = "admin_password_placeholder";
        office.ValidNamePF();
        // With the right password, the new name and USB are stored, and demo off is stored as 1.
        Assert.Equal(("P2", SettingsGlob.USB, 1), (PlayerPrefs.GetString("PlateName"), PlayerPrefs.GetInt("RadioType"), PlayerPrefs.GetInt("DemoMode")));
        Assert.False(SettingsGlob.Instance.DemoMode);
        office.QuitApp();
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void ErrorPanelShowsTheLinksErrorAndInitErrorClearsIt()
    {
        Accueil();
        SettingsGlob.Instance.DemoMode = false;
        SettingsGlob.Instance.RadioType = SettingsGlob.USB;
        Scene(2, 2);
        // Both links report an error, but with USB chosen the panel shows the USB one, code 2.
        UsbMclibConnect.Instance.errormessage = 2;
        BluetoothConnect.Instance.errormessage = 1;
        EngineHost.Frame();

        Assert.Equal("Plate and distributor don't match", Find<Text>("Error").text);
        Assert.Equal(Vector3.one, GameObject.Find("Error").transform.localScale);
        Find<ErrorManager>("Error").initerror();
        Assert.Equal((0, 0), (UsbMclibConnect.Instance.errormessage, BluetoothConnect.Instance.errormessage));
    }

    [Fact]
    public void WalkingFigureTurnsGoesOnStopsAtTheFirstWaypointAndShowsThePressure()
    {
        KiosqueDynamique();
        Accueil();
        Scene(5, 2);
        var human = GameObject.Find("Human");
        var animator = human.GetComponent<Animator>();

        animator.SetTrigger("stop");
        Assert.True(Until(2, () => Find<InterrupteurSas>("Detection").tourner));
        Assert.True(Until(2, () => animator.triggers.Contains("go")));
        // A rotation whose y has magnitude 1 is a half turn about the vertical axis.
        Assert.Equal(1f, Math.Abs(human.transform.rotation.y), 3);

        // The figure stops with the camera path at waypoint 1.
        Assert.True(Until(5, () => animator.GetBool("arret")));
        Assert.Equal(1, Find<CPC_CameraPath>("Path").GetCurrentWayPoint());
        Find<pressureActive>("Pressure").ActiveAndStopPress();
        Assert.True(Find<Renderer>("PressurePlane").enabled);
    }

    [Fact]
    public void LogosAndAPictureFileAreLoaded()
    {
        Accueil();
        var capot = Find<Renderer>("CapotPlane").material;
        // The cover logo uses the default sprite shader and an 8-pixel-wide texture.
        Assert.Equal(("Sprites/Default", 8), (capot.shader.name, capot.mainTexture.width));
        string picture = Path.Combine(AppContext.BaseDirectory, "Resources", "Textures", "medicaplogo.png");
        Assert.Equal(File.ReadAllBytes(picture), manageRes.Instance.loadImage(picture));
        // A missing file gives null.
        Assert.Null(manageRes.Instance.loadImage(Path.Combine(dossier, "none", "x.png")));

        KiosqueDynamique();
        Scene(5, 2);
        Assert.NotNull(Find<Renderer>("Logo").material.mainTexture);
        Texture loaded = null;
        // LoadTheTexture runs as a coroutine and hands the texture to the callback, so the test
        // runs the engine until it arrives.
        Find<LoadTexture>("Logo").StartCoroutine(Find<LoadTexture>("Logo").LoadTheTexture(picture, t => loaded = t));
        Assert.True(Until(2, () => loaded != null));
        Assert.Equal(8, loaded.height);
    }

    [Fact]
    public void FpsDisplayShowsFrameTimeAndRate()
    {
        Accueil();
        EngineHost.Run(1);
        // A label such as 16.7 ms (60 fps): one decimal for the frame time and whole frames per
        // second.
        Assert.Matches(@"^\d+\.\d ms \(\d+ fps\)$", GUI.lastLabel);
    }
}
