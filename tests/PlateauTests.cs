using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

/// <summary>Live measures on the stand-in plate, pressed with maps that the test writes.</summary>
public class PlateauTests : KioskTest
{
    StandInPlate plate;

    /// <summary>A 40 x 40 map, pressed where the value given is above 0, in matriceexemple's form.</summary>
    static string Carte(Func<int, int, int> valeur) =>
        string.Join("\n", Enumerable.Range(0, 40).Select(r => string.Join(";", Enumerable.Range(0, 40).Select(c => valeur(r, c)))));

    /// <summary>
    /// An 8 x 8 patch at rows and columns 16 to 23. It falls cell by cell from 200 at (16,16) to
    /// 200 - 2 * 63 = 74 at (23,23), so the peak is 200 and the centre of pressure leans toward the
    /// lower row and column numbers.
    /// </summary>
    static readonly string Centree = Carte((r, c) => r >= 16 && r < 24 && c >= 16 && c < 24 ? 200 - 2 * ((r - 16) * 8 + (c - 16)) : 0);

    /// <summary>
    /// Four maps of one step, split by blank lines and moving up the rows: rows 26 to 33, then 14
    /// to 33, then 8 to 17, then 2 to 6.
    /// </summary>
    static readonly string Pas = string.Join("\n\n",
        Carte((r, c) => r >= 26 && r < 34 && c >= 17 && c < 23 ? 120 : 0),
        Carte((r, c) => r >= 14 && r < 34 && c >= 17 && c < 20 ? 90 : 0),
        Carte((r, c) => r >= 8 && r < 18 && c >= 16 && c < 24 ? 150 : 0),
        Carte((r, c) => r >= 2 && r < 7 && c >= 16 && c < 24 ? 100 : 0));

    /// <summary>
    /// Distributor 35 matches the kiosk's built-in one, and plate type 0x0F is what the Wi-Fi test
    /// reads back; another distributor makes the kiosk refuse the plate.
    /// </summary>
    void Plateau(string cartes, byte distributeur = 35) 
    {
        plate = new StandInPlate(StandInPlate.ReadMaps(cartes), distributeur, 0x0F);
        plate.Start();
    }

    static void Liaison(byte radio)
    {
        // DemoMode 1 makes the kiosk use the plate rather than its demo data, and the plate
        // address is the local machine.
        PlayerPrefs.SetInt("DemoMode", 1);
        PlayerPrefs.SetInt("RadioType", radio);
        PlayerPrefs.SetString("PlateIP", "127.0.0.1");
    }

    /// <summary>The kiosk closes its link first, as the back office does, then the plate stops.</summary>
    public override void Dispose()
    {
        if (ConnexionSelector.Instance != null) ConnexionSelector.Instance.ParamConnexion();
        plate?.Dispose();
        base.Dispose();
    }

    void MesureStatique(byte radio)
    {
        Plateau(Centree);
        Liaison(radio);
        Accueil();
        Scene(2, 2);
        Assert.True(Until(9, () => EngineHost.LoadedScene == 3));
        var carte = StandInPlate.ReadMaps(Centree)[0];
        // Waits until the live frame equals the map cell for cell, rather than taking whichever
        // frame came first.
        Assert.True(Until(2, () => CartoInfo.Instance.cartoInfoData.DernTrame_Tableau.Cast<byte>().SequenceEqual(carte.Cast<byte>())));
        var recue = CartoInfo.Instance.cartoInfoData;
        Assert.Equal(200, recue.DernTrame_val_max);
        double somme = carte.Cast<byte>().Sum(v => v);
        // Centre of pressure as a pressure-weighted mean of 1-based column numbers, so a cell in
        // column 16 counts as 17; the Y line does the same with rows.
        double copX = Enumerable.Range(0, 1600).Sum(i => carte[i / 40, i % 40] * (i % 40 + 1)) / somme;
        double copY = Enumerable.Range(0, 1600).Sum(i => carte[i / 40, i % 40] * (i / 40 + 1)) / somme;
        Assert.Equal(copX, recue.CopX, 3);
        Assert.Equal(copY, recue.CopY, 3);
    }

    [Fact]
    public void StaticMeasureLiveOverBluetooth() => MesureStatique(SettingsGlob.BLUETOOTH);

    [Fact]
    public void StaticMeasureLiveOverUsb() => MesureStatique(SettingsGlob.USB);

    [Fact]
    public void StaticMeasureLiveOverWifiIsCentredCountedDownAndArchived()
    {
        MesureStatique(SettingsGlob.WIFI);
        Assert.Equal(0x0F, SettingsGlob.Instance.PlateType);
        Assert.True(Until(9, () => Find<Image>("Next").enabled));
        Assert.Equal("Your footprint is recorded", Find<Text>("titrepart1").text);
        Assert.Equal(StandInPlate.ReadMaps(Centree)[0], SaveData.Instance.StaticFrame.DernTrame_Tableau);

        // A retry counts down again from the next centred frame.
        Find<TerrainDynamic>("SceneChange").reinitChrono();
        EngineHost.Run(1);
        Assert.False(Find<Image>("Next").enabled);
    }

    [Fact]
    public void WifiLinkOpensAgainAfterTheKioskOrThePlateClosesIt()
    {
        // Goes home, into acquisition and on to scene 3, then proves the link is live because the
        // count of frames received rises.
        void Monte()
        {
            Accueil();
            Scene(2, 2);
            Assert.True(Until(9, () => EngineHost.LoadedScene == 3));
            int recues = TCPconnect.Instance.nombreTramerecu;
            Assert.True(Until(2, () => TCPconnect.Instance.nombreTramerecu > recues));
        }
        Plateau(Centree);
        Liaison(SettingsGlob.WIFI);
        Monte();
        // The link is closed from the kiosk side here, then from the plate side by stopping the
        // plate and starting a fresh one. Each time, the next pass must get frames again.
        ConnexionSelector.Instance.ParamConnexion();
        EngineHost.Run(0.2);
        Monte();
        plate.Dispose();
        Plateau(Centree);
        EngineHost.Run(0.2);
        Monte();
    }

    /// <summary>The maps of a walk as a download, each frame right after the one before, and its length.</summary>
    static (byte[], byte, byte) Enchainees(string cartes)
    {
        // The frames of all maps are placed back to back. The length goes out as a high byte and a
        // low byte, so 600 bytes give 2 and 88.
        var octets = StandInPlate.ReadMaps(cartes).SelectMany(StandInPlate.Frame).ToArray();
        return (octets, (byte)(octets.Length >> 8), (byte)octets.Length);
    }

    void MesureDynamique(byte radio, int images)
    {
        Plateau(Pas);
        Liaison(radio);
        KiosqueDynamique();
        Accueil();
        Scene(5, 2);
        // The left list fills first, then the right foot's marker blinks, and the kiosk moves to
        // scene 3 once the right foot is taken.
        Assert.True(Until(12, () => CartoInfo.Instance.cartoInfoDataDynGauche.Count > 0));
        Assert.True(Find<Clignote>("PiedD").clignoter);
        Assert.True(Until(8, () => EngineHost.LoadedScene == 3));
        Assert.Equal(images, CartoInfo.Instance.cartoInfoDataDynGauche.Count);
        Assert.Equal(images, CartoInfo.Instance.cartoInfoDataDynDroit.Count);
    }

    [Fact]
    public void DynamicMeasureLiveOverWifiFillsLeftThenRight()
    {
        MesureDynamique(SettingsGlob.WIFI, 5);
        var gauche = CartoInfo.Instance.cartoInfoDataDynGauche;
        Assert.Equal(255, gauche[0].DernTrame_val_max);
        Assert.Equal(255, gauche[3].DernTrame_Tableau.Cast<byte>().Max());

        // Its length split over two reads, a download of frames each right after the one before.
        var (octets, haut, bas) = Enchainees(Pas);
        var wifi = TCPconnect.Instance;
        var droit = CartoInfo.Instance.cartoInfoDataDynDroit;
        wifi.StartDynamic();
        // The 0x12 header and then the length bytes come in two reads, so the parser must join
        // them before the frames. It builds a new right list rather than adding to the old one.
        wifi.Switchlibrairie(new byte[] { 0x12, 0, 0, 0, 0 });
        wifi.Switchlibrairie(new byte[] { 0, 0, haut, bas, 0xff });
        wifi.Switchlibrairie(octets);
        Assert.Equal(5, CartoInfo.Instance.cartoInfoDataDynDroit.Count);
        Assert.NotSame(droit, CartoInfo.Instance.cartoInfoDataDynDroit);
    }

    [Fact]
    public void DynamicMeasureLiveOverBluetoothFillsLeftThenRight()
    {
        MesureDynamique(SettingsGlob.BLUETOOTH, 5);
        var cartes = StandInPlate.ReadMaps(Pas);
        // These are the cells pressed in any of the four maps. The first frame of each list must
        // have exactly this footprint.
        var foulee = Enumerable.Range(0, 1600).Select(i => cartes.Any(m => m[i / 40, i % 40] > 0)).ToArray();
        foreach (var liste in new[] { CartoInfo.Instance.cartoInfoDataDynGauche, CartoInfo.Instance.cartoInfoDataDynDroit })
        {
            Assert.Equal(255, liste[0].DernTrame_val_max);
            Assert.Equal(foulee, liste[0].DernTrame_Tableau.Cast<byte>().Select(v => v > 0));
        }
        // The last mixed frame must show as many pressed cells as the toe map.
        var orteils = DynBuildAnim.mixFoot(CartoInfo.Instance.cartoInfoDataDynGauche, CartoInfo.Instance.cartoInfoDataDynDroit)[^1];
        Assert.Equal(cartes[3].Cast<byte>().Count(v => v > 0), orteils.DernTrame_Tableau.Cast<byte>().Count(v => v > 0));

        // A download of frames each right after the one before, kept when a new recording starts.
        var (octets, haut, bas) = Enchainees(Pas);
        var bluetooth = BluetoothConnect.Instance;
        bluetooth.StartDynamique();
        // Over Bluetooth, stockData buffers the bytes and TraiteTrame parses them. The frames go
        // through Switchlibrairie with two closing 0xff bytes, and the length sits at bytes 7 and
        // 8 of the 0x12 header.
        bluetooth.stockData(new byte[] { 0x14, 0x00, 0xff });
        bluetooth.TraiteTrame();
        bluetooth.Switchlibrairie(octets.Concat(new byte[] { 0xff, 0xff }).ToArray());
        bluetooth.stockData(new byte[] { 0x12, 0, 0, 0, 0, 0, 0, haut, bas, 0xff });
        bluetooth.TraiteTrame();
        Assert.Equal(5, CartoInfo.Instance.cartoInfoDataDynDroit.Count);
        bluetooth.StartDynamique();
        Assert.Equal(5, CartoInfo.Instance.cartoInfoDataDynDroit.Count);
    }

    [Fact]
    public void PlateOfAnotherDistributorIsRefused()
    {
        Plateau(Centree, 12);
        Liaison(SettingsGlob.WIFI);
        Accueil();
        Scene(2, 2);
        // Distributor 12 does not match the kiosk's 35. The error shows within six seconds, and
        // the kiosk stays on the acquisition scene.
        Assert.True(Until(6, () => Find<Text>("Error").text != ""));
        Assert.Equal("Plate and distributor don't match", Find<Text>("Error").text);
        Assert.Equal(2, EngineHost.LoadedScene);
    }

    [Fact]
    public void NoPlateAtAllIsReported()
    {
        // No plate is started, so the Wi-Fi link has nothing to connect to.
        Liaison(SettingsGlob.WIFI);
        Accueil();
        Scene(2, 2);
        Assert.True(Until(8, () => Find<Text>("Error").text != ""));
        Assert.Equal("Can't connect to the plate", Find<Text>("Error").text);
    }
}
