using UnityEngine;

public class GoodByeManagment : MonoBehaviour
{
	public int DelayChangementSceneAuto = 5;

	public GameObject lechangescene;

	// Start is called before the first frame update
	void Start()
    {
		// Starts the automatic move to the next scene as soon as this scene loads.
		lechangescene.GetComponent<ChangeScene>().SceneSuivanteDelay(DelayChangementSceneAuto);
	}

	// Update is called once per frame
	void Update()
    {
        
    }
}
