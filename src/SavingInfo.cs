/*
 * Copies contact fields from UI text into SaveData and records the gender choice.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class SavingInfo : MonoBehaviour
{
    public Text lenom;
    public Text leprenom;
    public Text lemail;

    // Start is called before the first frame update
    void Start()
    {

    }

    public void SaveInfoContact()
    {
        SaveData.Instance.nom = lenom.text;
        SaveData.Instance.prenom = leprenom.text;
        SaveData.Instance.adresse_mail = lemail.text;
    }


    public void ChoixDuGenre(int genre)
    {
        SaveData.Instance.sexe = genre;
        // Codes 0, 1 and 2 set the labels Male, Kid and Female. Any other code keeps the previous
        // label but still stores sexe.
        switch (genre)
        {
            case 0:
                SaveData.Instance.sexe2 = "Male";
                break;
            case 1:
                SaveData.Instance.sexe2 = "Kid";
                break;
            case 2:
                SaveData.Instance.sexe2 = "Female";
                break;
        }
        // Also applies the matching height and weight preset.
        SaveData.Instance.GenreParaValue(genre);

    }
    // Update is called once per frame
    void Update()
    {

    }
}
