/*
 * Holds a fixed 300 by 100 dialog size, an open flag and an empty window callback.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Android;
using UnityEngine.Events;
using UnityEngine.UI;


public class PermissionsRationaleDialog : MonoBehaviour
{
    const int kDialogWidth = 300;
    const int kDialogHeight = 100;

    bool windowOpen = true;

    void DoMyWindow(int windowID)
    {
    }
}
