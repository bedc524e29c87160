using UnityEngine;
using UnityEngine.UI;

public class LoadPanelScript : MonoBehaviour
{

    public GameObject paneltestprefab;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Loads the "Paneltest" prefab and stretches it to fill "InfoPanel". Anchors 0..1 with a zero
    /// sizeDelta make it match the parent at any resolution.
    /// </summary>
    public void LoadPanel()
    {
        paneltestprefab = Resources.Load("Prefab/Paneltest") as GameObject;
        GameObject mapanel = Instantiate(paneltestprefab) as GameObject;
        GameObject parentobj = GameObject.Find("InfoPanel");
        // SetParent keeps world position by default, so the RectTransform is reset afterwards.
        mapanel.transform.SetParent(parentobj.transform);


        //juste pour le redimensionner
        RectTransform rt = mapanel.GetComponent<RectTransform>();
        rt.anchoredPosition = Vector2.zero;
        rt.anchorMin = new Vector2(0, 0);
        rt.anchorMax = new Vector2(1, 1);
        rt.sizeDelta = Vector2.zero;
        rt.localScale = Vector3.one;

         
    }

}
