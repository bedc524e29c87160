/*
 * Turns a foot type into one of three names (plat, creux, or normal for any other type), from
 * which it builds the translation keys and the insole picture's resource path. For example, tcFlat
 * gives "analyse_plat", "reco_plat" and "Textures/semelle_plat".
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the analysis, the recommendation and the insole picture of a foot type.
/// </summary>
public class ChoixSemelle : MonoBehaviour
{
    public RawImage imgSemelle;

    private string NomType(Type_pied.TTypePied type)
    {
        switch (type)
        {
            case Type_pied.TTypePied.tcFlat:
                return "plat";
            case Type_pied.TTypePied.tcCavus:
                return "creux";
            default:
                return "normal";
        }
    }

    public void updateTextes(Type_pied.TTypePied type, TMP_Text textAnalyse, TMP_Text textReco)
    {
        textAnalyse.text = CustomAndTranslate.Traduire("analyse_" + NomType(type));
        textReco.text = CustomAndTranslate.Traduire("reco_" + NomType(type));
    }

    public void updateImgSemelle(Type_pied.TTypePied type)
    {
        // Resources.Load gives null when no texture has that path, and that null is what the image
        // then gets.
        imgSemelle.texture = Resources.Load<Texture2D>("Textures/semelle_" + NomType(type));
    }
}
