using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

public class DemarrageTests : KioskTest
{
    [Fact]
    public void HomeSceneLoadsSettingsResourcesAndSceneOrderAndKeepsTheLicenceCheck()
    {
        PlayerPrefs.SetString("PlateName", "Plate-7");
        // A stored DemoMode of 1 reads back as a live kiosk, since the assertion below expects
        // DemoMode false.
        PlayerPrefs.SetInt("DemoMode", 1);
        PlayerPrefs.SetInt("RadioType", SettingsGlob.WIFI);

        EngineHost.LoadScene(0);
        EngineHost.Run(0.3);

        var settings = SettingsGlob.Instance;
        Assert.Equal("Plate-7", settings.PlateName);
        Assert.False(settings.DemoMode);
        Assert.Equal(SettingsGlob.WIFI, settings.RadioType);
        Assert.Equal(35, settings.Distributor);
        Assert.False(settings.DistCustomValid);
        Assert.Equal("Stand still in the middle of the plate", CustomAndTranslate.Traduire("AcquiStatTitle"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Resources", "mcRetail.xml")));
        // The profile written at start gives the plain order 0 to 4 and five scenes.
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, settings.sceneOrder);
        Assert.Equal(5, settings.nbScenes);
        Assert.Null(GameObject.Find("Next"));
        Assert.Equal("licence expired... contact distributor", Find<Text>("LicenceText").text);
    }

    [Fact]
    public void ChangeSceneGoesNextBackPastTheEndAndHome()
    {
        // Scenes 1 to 4 hold only a ChangeScene object here, so each one can be loaded and
        // navigated from.
        for (int i = 1; i <= 4; i++) EngineHost.RegisterScene(i, () => Scenes.Add<ChangeScene>("SceneChange"));
        EngineHost.LoadScene(0);
        EngineHost.Frame();
        ChangeScene Change() => Find<ChangeScene>("SceneChange");

        // false moves one step on in the order, and true moves one step back.
        Change().changeSceneSuivante(false);
        EngineHost.Frame();
        Assert.Equal(1, EngineHost.LoadedScene);
        Assert.Null(GameObject.Find("Licence"));

        Change().changeSceneSuivante(true);
        EngineHost.Frame();
        Assert.Equal(0, EngineHost.LoadedScene);

        // Position 4 is the last of five, so a step on wraps to the home scene and resets the
        // position to 0.
        SettingsGlob.Instance.curSceneIndex = 4;
        Change().changeSceneSuivante(false);
        EngineHost.Frame();
        Assert.Equal(0, EngineHost.LoadedScene);
        Assert.Equal(0, SettingsGlob.Instance.curSceneIndex);

        SettingsGlob.Instance.curSceneIndex = 3;
        Change().ReturnHome();
        EngineHost.Frame();
        Assert.Equal(0, EngineHost.LoadedScene);
        Assert.Equal(0, SettingsGlob.Instance.curSceneIndex);
    }
}
