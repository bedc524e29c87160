/*
 * Checks single rules of the kiosk, away from a full measure. These cover the foot-type
 * classification, DynBuildAnim's calibration, rotation, framing and mixing, ExportData's encoding,
 * and the frame parsers of both links. They also cover the custom package, language loading, the
 * cell size, TerrainDynamic's palette and resize, and Loader's profiles. Most tests open the home
 * scene first so that SettingsGlob and the singletons exist.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class ReglesTests : KioskTest
{
    /// <summary>A foot of rows 5 to 35 from col0: flat has a full midfoot, hollow an empty row in it.</summary>
    static void Pied(byte[,] m, int col0, string type)
    {
        // Rows 5 to 15 are 9 cells wide and rows 27 to 35 are 6 wide. Rows 16 to 26 are 9 wide
        // when flat and 3 otherwise, with row 21 empty when hollow.
        for (int r = 5; r <= 35; r++)
        {
            int largeur = r < 16 ? 9 : r > 26 ? 6 : type == "flat" ? 9 : type == "hollow" && r == 21 ? 0 : 3;
            for (int c = col0; c < col0 + largeur; c++) m[r, c] = 100;
        }
    }

    static byte[,] Pieds(string gauche, string droit)
    {
        var m = new byte[40, 40];
        Pied(m, 2, gauche);
        Pied(m, 24, droit);
        return m;
    }

    /// <summary>
    /// The expected types give the rule: one flat foot makes the pair flat, both hollow make it
    /// cavus, and one hollow foot with a normal one stays normal.
    /// </summary>
    [Theory]
    [InlineData("normal", "normal", Type_pied.TTypePied.tcNormal)]
    [InlineData("flat", "normal", Type_pied.TTypePied.tcFlat)]
    [InlineData("hollow", "flat", Type_pied.TTypePied.tcFlat)]
    [InlineData("hollow", "normal", Type_pied.TTypePied.tcNormal)]
    [InlineData("normal", "hollow", Type_pied.TTypePied.tcNormal)]
    [InlineData("hollow", "hollow", Type_pied.TTypePied.tcCavus)]
    public void FootTypeClassesEachFootOnItsOwnThenAppliesTheGlobalRule(string gauche, string droit, Type_pied.TTypePied attendu)
    {
        Accueil();
        CartoInfo.Instance.cartoInfoData.DernTrame_Tableau = new byte[40, 40];
        Scene(4, 4);
        Assert.Equal(attendu, Find<Type_pied>("TypePied").GetTypeFromStatic(Pieds(gauche, droit)));
    }

    static CartoInfoData Image(int lignes, int colonnes, int r0, int r1, int c0, int c1, byte valeur)
    {
        // Fills rows r0 to r1 and columns c0 to c1, both ends included, with one value, which is
        // also the frame's peak.
        var f = new CartoInfoData { DernTrame_Tableau = new byte[lignes, colonnes], DernTrame_val_max = valeur };
        for (int r = r0; r <= r1; r++) for (int c = c0; c <= c1; c++) f.DernTrame_Tableau[r, c] = valeur;
        return f;
    }

    [Fact]
    public void DynBuildAnimCalibratesRotatesFramesAndMixesTheFeet()
    {
        // Against a peak of 120, 120 gives 255 and 60 gives 60 * 255 / 120 = 127.5, cut to 127.
        var calibree = DynBuildAnim.CalibrateFrame(new CartoInfoData { DernTrame_Tableau = new byte[,] { { 60, 120 } } }, 120);
        Assert.Equal(new byte[,] { { 127, 255 } }, calibree.DernTrame_Tableau);
        // With no peak given, the 255 cell is not taken as the peak: 50 gives 127 and 100 gives
        // 255, as for a peak of 100.
        var propre = DynBuildAnim.CalibrateFrame(new CartoInfoData { DernTrame_Tableau = new byte[,] { { 50, 255, 100 } } });
        Assert.Equal((127, 255), (propre.DernTrame_Tableau[0, 0], propre.DernTrame_Tableau[0, 2]));

        var droite = new CartoInfoData { DernTrame_Tableau = new byte[,] { { 1, 2, 3 }, { 4, 5, 6 } } };
        // A turn of 90 reads the columns from the right, so the last column 3, 6 becomes the first
        // row and the sizes swap to 3 rows of 2; a turn of -90 goes the other way.
        DynBuildAnim.RotateFrame(droite, 90);
        Assert.Equal(new byte[,] { { 3, 6 }, { 2, 5 }, { 1, 4 } }, droite.DernTrame_Tableau);
        Assert.Equal((3, 2), ((int)droite.SizeY, (int)droite.SizeX));
        var gauche = new CartoInfoData { DernTrame_Tableau = new byte[,] { { 1, 2, 3 }, { 4, 5, 6 } } };
        DynBuildAnim.RotateFrame(gauche, -90);
        Assert.Equal(new byte[,] { { 4, 1 }, { 5, 2 }, { 6, 3 } }, gauche.DernTrame_Tableau);

        // cadredata gives the first and last pressed column, then the first and last pressed row:
        // columns 5 to 9, rows 2 to 15.
        Assert.Equal(new byte[] { 5, 9, 2, 15 }, DynBuildAnim.cadredata(Image(20, 20, 2, 15, 5, 9, 50).DernTrame_Tableau));

        var images = new List<CartoInfoData> { Image(20, 20, 2, 8, 5, 9, 60), Image(20, 20, 6, 15, 5, 7, 120) };
        // A merged frame goes in front of the list and covers both rectangles. At (7,5), pressed
        // in both, it keeps 120, which calibrates to 255. At (2,9), pressed only at 60, it gives
        // 127.
        DynBuildAnim.CreateUltimateFrame(images);
        Assert.Equal(3, images.Count);
        Assert.Equal(new byte[] { 5, 9, 2, 15 }, DynBuildAnim.cadredata(images[0].DernTrame_Tableau));
        Assert.Equal((127, 255, 255), (images[0].DernTrame_Tableau[2, 9], images[0].DernTrame_Tableau[7, 5], images[0].DernTrame_val_max));

        var pas = Enumerable.Range(0, 11).Select(i => Image(20, 20, 2, 15, 5, 9, 80)).ToList();
        var mix = DynBuildAnim.mixFoot(pas, pas.ToList());
        // Eleven frames per foot give 17 mixed frames, all 26 by 26.
        Assert.Equal(17, mix.Count);
        Assert.All(mix, f => Assert.Equal((26, 26), (f.DernTrame_Tableau.GetLength(0), f.DernTrame_Tableau.GetLength(1))));

        // The right foot comes five columns after the left, wherever it lay; a wide pair is not shifted.
        List<CartoInfoData> Pas(int r1, int c0, int c1) => Enumerable.Range(0, 4).Select(i => Image(20, 20, 2, r1, c0, c1, 80)).ToList();
        Assert.Equal(new byte[] { 4, 20, 0, 24 }, DynBuildAnim.cadredata(DynBuildAnim.mixFoot(Pas(15, 2, 8), Pas(15, 12, 17))[2].DernTrame_Tableau));
        Assert.Equal(new byte[] { 0, 25, 0, 4 }, DynBuildAnim.cadredata(DynBuildAnim.mixFoot(Pas(4, 2, 12), Pas(4, 2, 12))[2].DernTrame_Tableau));
    }

    [Fact]
    public void ExportDataMapRoundTripsThroughBase64AndGetMaxFindsThePeak()
    {
        var carte = Image(48, 48, 10, 40, 3, 20, 90).DernTrame_Tableau;
        carte[10, 3] = 200;
        string texte = ExportData.Array2DToBase64String(carte);
        Assert.Equal(carte, ExportData.Base64StringToArray2D(texte, 48, 48));
        // Only the pressed window of 31 rows by 18 columns is encoded, plus 4 more bytes: 562
        // bytes for a 48 x 48 map.
        Assert.Equal(4 + 31 * 18, Convert.FromBase64String(texte).Length);
        Assert.Equal(200, ExportData.GetMax(carte));
    }

    /// <summary>Hands a frame to the link's own parser, as its bytes arrive.</summary>
    static Action<byte[]> Lien(string lien) => lien == "wifi"
        ? b => TCPconnect.Instance.Switchlibrairie(b)
        : b => { BluetoothConnect.Instance.stockData(b); BluetoothConnect.Instance.TraiteTrame(); };

    /// <summary>
    /// A frame is 0x0f 0xb1 0x07, then the first row, first column, row count and column count,
    /// then the values row by row, then 0xff.
    /// </summary>
    static byte[] Trame(int r0, int c0, int lignes, int colonnes, params byte[] valeurs) =>
        new byte[] { 0x0f, 0xb1, 0x07, (byte)r0, (byte)c0, (byte)lignes, (byte)colonnes }.Concat(valeurs).Append((byte)0xff).ToArray();

    [Theory]
    [InlineData("wifi")]
    [InlineData("bluetooth")]
    public void FrameParsersKeepTheWindowThresholdMaximumAndEmptyFrame(string lien)
    {
        Accueil();
        var envoie = Lien(lien);
        CartoInfoData Carte() => CartoInfo.Instance.cartoInfoData;

        // This is a 2 x 2 window at row 3, column 4. The value 20 is dropped, so the minimum is 21
        // and that cell stays 0. CopX uses 1-based columns: 200 and 21 sit at column 5 and 90 at
        // column 6, over 200 + 21 + 90 = 311.
        envoie(Trame(3, 4, 2, 2, 200, 20, 21, 90));
        Assert.Equal((200, 21), (Carte().DernTrame_val_max, Carte().DernTrame_val_min));
        Assert.Equal(new byte[] { 200, 0, 21, 90 }, new[] { Carte().DernTrame_Tableau[3, 4], Carte().DernTrame_Tableau[3, 5], Carte().DernTrame_Tableau[4, 4], Carte().DernTrame_Tableau[4, 5] });
        Assert.Equal((200 * 5 + 21 * 5 + 90 * 6) / 311f, Carte().CopX, 4);

        envoie(Trame(0, 0, 0, 0));
        Assert.Equal(0, Carte().DernTrame_val_max);
        Assert.All(Carte().DernTrame_Tableau.Cast<byte>(), v => Assert.Equal(0, v));

        // Rows 38 to 41 go past the 40 rows, and none of the frame is written.
        envoie(Trame(38, 0, 4, 1, 90, 90, 90, 90));
        Assert.Equal(0, Carte().DernTrame_val_max);
        Assert.All(Carte().DernTrame_Tableau.Cast<byte>(), v => Assert.Equal(0, v));

        envoie(new byte[] { 0x0e, 0x00, 0xff });
        envoie(Trame(3, 4, 2, 2, 200, 20, 21, 90));
        Assert.Equal(200, Carte().DernTrame_val_max);

        // With 48 rows set, row 44 is in range and the map grows to 48 rows of 40 columns.
        SettingsGlob.Instance.NbLigne = 48;
        envoie(Trame(44, 10, 1, 2, 70, 80));
        Assert.Equal((48, 40), (Carte().DernTrame_Tableau.GetLength(0), Carte().DernTrame_Tableau.GetLength(1)));
        Assert.Equal(80, Carte().DernTrame_Tableau[44, 11]);
    }

    [Fact]
    public void CustomPackageIsRefusedWithoutItsIntegrityAndTheBuiltInOneIsUsed()
    {
        Accueil();
        string custom = Path.Combine(Application.dataPath, "Custom");
        Directory.CreateDirectory(custom);
        // A custom folder with an order and a language file but no integrity file is ignored.
        File.WriteAllLines(Path.Combine(custom, "CustomInfo.txt"), new[] { "sceneorder|0,2,1", "textfile|Lang_x" });
        File.WriteAllText(Path.Combine(custom, "Lang_x.txt"), "acquistattitle|Other");
        manageRes.initResources();
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, SettingsGlob.Instance.sceneOrder);

        // With this file added the check still fails, and the built-in order, text and distributor
        // stay.
        File.WriteAllBytes(Path.Combine(custom, "wpDefTrad.bin"), new byte[234890]);
        manageRes.initResources();
        Assert.False(Shield.CheckIntegrity(custom));
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, SettingsGlob.Instance.sceneOrder);
        Assert.Equal("Stand still in the middle of the plate", CustomAndTranslate.Traduire("acquistattitle"));
        Assert.Equal((35, false), (SettingsGlob.Instance.Distributor, SettingsGlob.Instance.DistCustomValid));

        // Keys match in any case, the last textfile line wins, a line without a bar is skipped,
        // and a scene number that is not an integer throws.
        var info = new List<string> { "SceneOrder|0,5,3", "textfile|A", "TEXTFILE|B", "nothing" };
        Assert.Equal(new[] { 0, 5, 3 }, manageRes.LoadSceneOrder(info));
        Assert.Equal("B", manageRes.LoadTextLangFileName(info));
        Assert.Throws<FormatException>(() => manageRes.LoadSceneOrder(new List<string> { "sceneorder|0,x" }));
    }

    [Fact]
    public void LanguageKeysAreCaseInsensitiveAndAnUnknownKeyComesBack()
    {
        Accueil();
        SettingsGlob.Instance.TextTable = TextTranslateManager.LoadLanguage(new List<string> { "Hello|World|ignored", "no bar" });
        Assert.Equal("World", CustomAndTranslate.Traduire("HELLO"));
        Assert.Equal("Unknown", CustomAndTranslate.Traduire("Unknown"));
        Assert.Throws<ArgumentException>(() => TextTranslateManager.LoadLanguage(new List<string> { "a|1", "A|2" }));
    }

    [Fact]
    public void PlateTypeSetsTheCellSize()
    {
        Accueil();
        var settings = SettingsGlob.Instance;
        settings.PlateType = 0x0F;
        Assert.Equal(0.80, settings.DimCap);
        settings.PlateType = 0x13;
        Assert.Equal(1.00, settings.DimCap);
        settings.PlateType = 0x01;
        Assert.Equal(1.00, settings.DimCap);
    }

    [Fact]
    public void TerrainPaletteIndexAndResize()
    {
        var terrain = new GameObject("T").AddComponent<TerrainDynamic>();
        // Values up to 6 stay as they are, 85, 86 and 96 drop by 40, and 255 gives 100.
        Assert.Equal(new byte[] { 0, 5, 6, 45, 46, 56, 100 }, new byte[] { 0, 5, 6, 85, 86, 96, 255 }.Select(terrain.GetIndexPalette));

        // At 200 percent each side doubles from 2 to 4, and the first row climbs in steps of 25
        // from 0.
        var agrandie = terrain.resizeBilinearGray2D(new byte[,] { { 0, 100 }, { 100, 200 } }, 200, 200);
        Assert.Equal((4, 4), (agrandie.GetLength(0), agrandie.GetLength(1)));
        Assert.Equal(new byte[] { 0, 25, 50, 75 }, Enumerable.Range(0, 4).Select(j => agrandie[0, j]));
        // 45 at 150 percent is 67.5, cut to 67.
        Assert.Equal(67, terrain.resizeBilinearGray2D(new byte[45, 45], 150, 150).GetLength(0));
    }

    [Fact]
    public void LoaderWritesEitherProfileAndTheHomeSceneTakesItsOrder()
    {
        Accueil();
        string xml = Path.Combine(Application.persistentDataPath, "Resources", "mcRetail.xml");
        var loader = Find<Loader>("Loader");
        // Profile 1 takes effect only when the home scene loads again: order 0, 2, 3, 1, 4 and 2
        // scenes.
        loader.setConfigXml(1);
        EngineHost.LoadScene(0);
        EngineHost.Run(0.2);
        Assert.Equal(new[] { 0, 2, 3, 1, 4 }, SettingsGlob.Instance.sceneOrder);
        Assert.Equal(2, SettingsGlob.Instance.nbScenes);

        loader = Find<Loader>("Loader");
        loader.setConfigXml(0);
        // After profile 0, the value 7 leaves the file reading as profile 0's.
        loader.setConfigXml(7);
        var config = Loader.Deserialize<XMLconfig>(xml);
        Assert.Equal(("Fenmetro", 5), (config.appName, config.noAlgo));
        Assert.Equal(new[] { 0, 1, 2, 3, 4 }, config.sceneOrder);
    }
}
