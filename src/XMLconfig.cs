/*
 * XML shape of the app config under the root agmc, with the scene order written as int items
 * inside sceneOrder.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine.UI;

[XmlRoot("agmc")]
public class XMLconfig
{

    public string appName;
    [XmlElement("nbScenes")]
    public int nbScenes;

    [XmlArray("sceneOrder")]
    [XmlArrayItem("int")]
    public int[] sceneOrder;


    [XmlElement("noAlgo")]
    public int noAlgo;

}
