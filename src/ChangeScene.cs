using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Moves through the kiosk in the order of SettingsGlob.sceneOrder; curSceneIndex is the position in
/// that order.
/// </summary>
public class ChangeScene : MonoBehaviour
{
    /// <summary>
    /// false loads the next scene of the order, true the one before; past either end it goes home.
    /// </summary>
    public void changeSceneSuivante(bool retour)
    {
        int index = SettingsGlob.Instance.curSceneIndex + (retour ? -1 : 1);
        if (index < 0 || index >= SettingsGlob.Instance.sceneOrder.Length)
        {
            ReturnHome();
            return;
        }
        SettingsGlob.Instance.curSceneIndex = index;
        SceneManager.LoadScene(SettingsGlob.Instance.sceneOrder[index]);
    }

    public void ReturnHome()
    {
        SettingsGlob.Instance.curSceneIndex = 0;
        SceneManager.LoadScene(SettingsGlob.Instance.sceneOrder[0]);
    }

    public void SceneSuivanteDelay(int secondes)
    {
        StartCoroutine(SceneSuivanteApres(secondes));
    }

    private IEnumerator SceneSuivanteApres(int secondes)
    {
        yield return new WaitForSeconds(secondes);
        changeSceneSuivante(false);
    }
}
