using UnityEngine;

/// <summary>
/// Puts the logo texture from Resources onto the assigned plane with a sprite shader.
/// </summary>
public class capotMaterialLoad : MonoBehaviour
{
    public GameObject planeGameObject;
    
    // Start is called before the first frame update
    void Start()
    {
        //apply the image to the mesh
        Texture2D loadedImage = Resources.Load<Texture2D>("Textures/medicaplogo");
        Material ImgMat = new Material(Shader.Find("Sprites/Default"));
        ImgMat.mainTexture = loadedImage;
        planeGameObject.GetComponent<Renderer>().material = ImgMat;
    }

    // Update is called once per frame
    void Update()
    {
    }
}
