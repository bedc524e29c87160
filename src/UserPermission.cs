using UnityEngine;

/// <summary>
/// Holds a dialog reference but does nothing at start.
/// </summary>
public class UserPermission : MonoBehaviour
{
    private GameObject dialog = null;
    // Start is called before the first frame update
    void Start()
    {

    }
}
