/*
 * Animator state hook: on leaving the state it stops the Text_Count animation. In demo mode only,
 * it also shows the translated validation title and the Next and Last images, and plays the camera
 * path.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SceneSuivanteBehave : StateMachineBehaviour
{
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        GameObject.Find("Text_Count").GetComponent<Animator>().enabled = false;
       if(SettingsGlob.Instance.DemoMode)
        {
            GameObject.Find("titrepart1").GetComponent<Text>().text = CustomAndTranslate.Traduire("acquistatvalidreco");
            GameObject.Find("Next").GetComponent<Image>().enabled = true;
            GameObject.Find("Last").GetComponent<Image>().enabled = true;
            GameObject.Find("Path").GetComponent<CPC_CameraPath>().PlayPath(20);   
        }
    }
}
