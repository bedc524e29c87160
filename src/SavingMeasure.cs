/*
 * Archives the current measure from CartoInfo into SaveData, but only when data is present.
 */
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class SavingMeasure : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void ArchiveMeasureDynamic()
    {
        // Both lists must be non-null; they are stored by reference, not copied.
        if((CartoInfo.Instance.cartoInfoDataDynGauche!=null)&& (CartoInfo.Instance.cartoInfoDataDynDroit != null)) { 
        SaveData.Instance.SauvegardeCartoDyn(CartoInfo.Instance.cartoInfoDataDynGauche, CartoInfo.Instance.cartoInfoDataDynDroit);
    }
}
    public void ArchiveMeasureStatic()
    {
        // Skips archiving until a static frame exists; otherwise SaveData copies the frame.
        if (CartoInfo.Instance.cartoInfoData.DernTrame_Tableau != null)
        {
            SaveData.Instance.SauvegardeCartoStat(CartoInfo.Instance.cartoInfoData);
        }
    }
}
