using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Each time the countdown state exits, lowers the saved count and shows it; once below zero the
/// text is blanked.
/// </summary>
public class countDown_Phase2 : StateMachineBehaviour
{
    // OnStateExit is called when a transition ends and the state machine finishes evaluating this state
    override public void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        sauvegarde_count sauvcount = GameObject.Find("Text_Count").GetComponent<sauvegarde_count>();
        sauvcount.count = sauvcount.count - 1;
        string count = "";
        if (sauvcount.count >= 0)
        {
            count = GameObject.Find("Text_Count").GetComponent<sauvegarde_count>().count.ToString();
        }
        GameObject.Find("Text_Count").GetComponent<TextMeshProUGUI>().text = count;
    }
}
