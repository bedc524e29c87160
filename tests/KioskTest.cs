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
        Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", Path.Combine(dossier, "Documents"));
        EngineHost.Reset();
        Scenes.Register();
    }

    public virtual void Dispose()
    {
        EngineHost.Reset();
        try { Directory.Delete(dossier, true); } catch (IOException) { }
    }

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
