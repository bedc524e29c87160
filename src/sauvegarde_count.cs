/*
 * Holds the countdown, starting at 3, that countDown_Phase2 decrements and shows.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class sauvegarde_count : MonoBehaviour
{
    public int count = 3;

    void Start()
    {
    }

    void Update()
    {
    }
}
