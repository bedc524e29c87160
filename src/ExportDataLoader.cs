 /*
  * On start, saves the current client and shows the returned file path and status text.
  */
 using UnityEngine.UI;
using UnityEngine;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine.SceneManagement;

public class ExportDataLoader : MonoBehaviour
{  
    public Text ledebugtext;

    private void Start()
    {
        
        ledebugtext.text = ExportData.saveclient();
    }

 
    void Update()
    {

    }
}
