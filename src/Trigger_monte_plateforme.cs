/*
 * In Static acquisition, advances the scene once per component lifetime through ChangeScene, as
 * soon as the latest frame's maximum exceeds 40.
 */
using UnityEngine;

public class Trigger_monte_plateforme : MonoBehaviour
{
    // Start is called before the first frame update
    private ChangeScene changeScene;
    private bool triggerUnique = false;
    void Start()
    {
        GameObject SCENE_CHANGE = GameObject.Find("SceneChange");
        changeScene = SCENE_CHANGE.GetComponent<ChangeScene>();
    }

    // Update is called once per frame
    void Update()
    {
        if (SettingsGlob.Instance.AcquisitionMode == "Static" )
        {
            // Without frame data the lifted comparison is false, so nothing happens; triggerUnique
            // is set even when changeScene is missing.
            if (CartoInfo.Instance.cartoInfoData?.DernTrame_val_max > 40 && !triggerUnique)
            {
                if (changeScene != null)
                {
                    changeScene.changeSceneSuivante(false); 
                }
                triggerUnique = true;
            }
        }
    }
}
