using System;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The stand-in engine is one process-wide state: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh engine, with its data, persistent and Documents folders in a temporary one.</summary>
public abstract class KioskTest : IDisposable
{
    protected readonly string dossier = Directory.CreateTempSubdirectory("kiosk").FullName;
    protected string Documents => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    protected KioskTest()
    {
        Application.dataPath = Path.Combine(dossier, "Data");
        Application.persistentDataPath = Path.Combine(dossier, "Persistent");
        Environment.SetEnvironmentVariable("HOME", dossier);
        Directory.CreateDirectory(Path.Combine(dossier, "Documents"));
        EngineHost.Reset();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(dossier, true); } catch (IOException) { }
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>The home scene, after its first frames: settings, resources and scene order loaded.</summary>
    protected static void Accueil()
    {
        EngineHost.LoadScene(0);
        EngineHost.Run(0.2);
    }

    /// <summary>Loads a scene as the kiosk reaches it at that position of its order.</summary>
    protected static void Scene(int buildIndex, int position)
    {
        SettingsGlob.Instance.curSceneIndex = position;
        EngineHost.LoadScene(buildIndex);
        EngineHost.Frame();
    }

    protected static bool Until(double seconds, Func<bool> condition) => EngineHost.Run(seconds, condition);

    /// <summary>The kiosk of the dynamic measure: mcRetail.xml's order 0, 1, 5, 3, 4.</summary>
    protected static void KiosqueDynamique()
    {
        string folder = Directory.CreateDirectory(Path.Combine(Application.persistentDataPath, "Resources")).FullName;
        Loader.Serialize(new XMLconfig { appName = "Dynamic", noAlgo = 5, sceneOrder = new[] { 0, 1, 5, 3, 4 } }, Path.Combine(folder, "mcRetail.xml"));
    }

    protected static byte[,] MatriceExemple() =>
        StandInPlate.ReadMaps(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "matriceexemple.txt")))[0];
}
