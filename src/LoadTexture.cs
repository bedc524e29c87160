using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class LoadTexture : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // dans le resources il faut le raw:
        Texture2D img = Resources.Load("Textures/galrelorlogo") as Texture2D;

        // Add to a material
        Material myMaterial = new Material(Shader.Find("Sprites/Default"));
        myMaterial.mainTexture = img;
        // apply it on my 3d model (empty game object)
        gameObject.GetComponent<Renderer>().material = myMaterial;
    }
    public IEnumerator LoadTheTexture(string filePath, System.Action<Texture> callback = null)
    {
        using (UnityWebRequest www = UnityWebRequestTexture.GetTexture("file://" + filePath))
        {
            yield return www.SendWebRequest();
            // A failed request, a missing file among them, gives no texture.
            Texture texture = string.IsNullOrEmpty(www.error) ? DownloadHandlerTexture.GetContent(www) : null;
            if (callback != null)
            {
                callback(texture);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
