using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// While clignoter is set, the Image of this object blinks: shown in its colour, then hidden, each
/// for periode seconds.
/// </summary>
public class Clignote : MonoBehaviour
{
    public bool clignoter = false;
    public float periode = 0.5f;
    private Color couleur = Color.white;

    void Start()
    {
        couleur = GetComponent<Image>().color;
    }

    void Update()
    {
        if (clignoter)
        {
            bool visible = (Time.time % (2 * periode)) < periode;
            GetComponent<Image>().color = visible ? couleur : new Color(couleur.r, couleur.g, couleur.b, 0);
        }
    }

    public void ForceCouleur(Color nouvelleCouleur)
    {
        couleur = nouvelleCouleur;
        GetComponent<Image>().color = nouvelleCouleur;
    }
}
