/*
 * Prepares the XML app config at startup and offers generic XML load and save helpers. Start fixes
 * the data folder under persistentDataPath and writes the first preset config when mcRetail.xml is
 * missing. It then reads the file back to fill the scene order and scene count in SettingsGlob. A
 * separate path reads per-scene texts: LoadXML must run before the AssignScene coroutine, which
 * fills the static sceneInfo list and raises finishedLoad. The next Update clears that flag again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using System;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;


public class Loader : MonoBehaviour {

    /// <summary>
    /// Static, so entries gather across instances and calls and are never cleared here.
    /// </summary>
    public static List<XMLSceneInfo>   sceneInfo = new List<XMLSceneInfo> ();

    private XDocument xmlDoc;
    private IEnumerable<XElement> items;

    /// <summary>
    /// Next scene number AssignScene expects to match.
    /// </summary>
    private int iteration = 0;
    private string charText;

    private bool finishedLoad = false;
    // Use this for initialization

    void Start () {


        SettingsGlob.Instance.gDataPath =  Path.Combine(Application.persistentDataPath, "Resources");
        Directory.CreateDirectory(SettingsGlob.Instance.gDataPath);
        string lepathXML = Path.Combine(SettingsGlob.Instance.gDataPath, "mcRetail.xml");
        
        if (!File.Exists(lepathXML))
        {
            Debug.Log("creation fichier XML");
            setConfigXml(0);
        }
        XMLconfig xmlconfig = Deserialize<XMLconfig>(lepathXML);

        SettingsGlob.Instance.sceneOrder = xmlconfig.sceneOrder;
        // The scene count comes from noAlgo, not from the nbScenes element; the first preset gives
        // 5.
        SettingsGlob.Instance.nbScenes = xmlconfig.noAlgo;
    }
	
	// Update is called once per frame
	void Update () {



        if(finishedLoad == true) {
            finishedLoad = false;
        }

    }

    void Awake()
    {

    }

    /// <summary>
    /// Always overwrites the file at path; Start creates its folder.
    /// </summary>
    public static void Serialize(object item, string path)
    {
        XmlSerializer serializer = new XmlSerializer(item.GetType());
        using StreamWriter writer = new StreamWriter(path);
        serializer.Serialize(writer.BaseStream, item);
        writer.Close();
    }
    public static T Deserialize<T>(string path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(T));
        using StreamReader reader = new StreamReader(path);
        // Throws if the file is missing or its XML does not match T.
        T deserialized = (T)serializer.Deserialize(reader.BaseStream);
        reader.Close();
        return deserialized;
    }


    private void LoadXML()
    {

        xmlDoc = XDocument.Load(Path.Combine(SettingsGlob.Instance.gDataPath, "mcRetail.xml"));
        // Takes every child element of every scene element, so each scene appears once per child.
        items = xmlDoc.Descendants("scene").Elements();

    }

    private IEnumerator AssignScene()
    {
        foreach (XElement anItem in items)
        {

                // Matches only the scene numbered iteration, then moves on, so only the first
                // child of each scene adds an entry. Scenes must therefore be numbered 0, 1, 2 in
                // document order: with 0, 1, 3, scene 3 never matches.
                if (anItem.Parent.Attribute("number").Value == iteration.ToString())
                {

                    int pageNum = int.Parse((anItem.Parent).Attribute("number").Value);
                    // Each scene needs a numeric number attribute and a texte_fda child.
                    string szName = ((anItem.Parent).Element("texte_fda").Value).Trim();

                XMLSceneInfo XMLSinfo = new XMLSceneInfo(pageNum, szName);

                sceneInfo.Add(XMLSinfo);
                    iteration++;
                }


        }

        //finish loading

        finishedLoad = true;
        // All work happens before this single yield.
        yield return null;
    }

    
    public void  setConfigXml ( int cc ) {
        string lepathXML = Path.Combine(SettingsGlob.Instance.gDataPath, "mcRetail.xml");

        // 0 writes the first preset (noAlgo 5, order 0 to 4) and 1 writes the second (noAlgo 2,
        // order 0, 2, 3, 1, 4); any other value writes nothing.
        if (cc == 0)
        {
            Debug.Log("Fenmetro");
            XMLconfig xmlconfig = new XMLconfig();
            xmlconfig.appName = "Fenmetro";
            xmlconfig.noAlgo = 5;
            xmlconfig.sceneOrder = new int[5];
            xmlconfig.sceneOrder[0] = 0;
            xmlconfig.sceneOrder[1] = 1;
            xmlconfig.sceneOrder[2] = 2;
            xmlconfig.sceneOrder[3] = 3;
            xmlconfig.sceneOrder[4] = 4;

            Loader.Serialize(xmlconfig, lepathXML);
        }
        else if(cc == 1)
        {
            Debug.Log("Bravenia");
            XMLconfig xmlconfig = new XMLconfig();
            xmlconfig.appName = "Bravenia";
            xmlconfig.noAlgo = 2;
            xmlconfig.sceneOrder = new int[5];
            xmlconfig.sceneOrder[0] = 0;
            xmlconfig.sceneOrder[1] = 2;
            xmlconfig.sceneOrder[2] = 3;
            xmlconfig.sceneOrder[3] = 1;
            xmlconfig.sceneOrder[4] = 4;


            Loader.Serialize(xmlconfig, lepathXML);

        }

    }
}



public class XMLSceneInfo
{

    public int pageNum;
    public string szName;
    /// <summary>
    /// The constructor does not set it, so it stays null.
    /// </summary>
    public string[] szTxtList;

    public XMLSceneInfo(int no,string szn)
    {
        pageNum = no;
        szName = szn;
    }
}
