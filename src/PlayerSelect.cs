/*
 * Clears a private flag at Start; Update does nothing.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class PlayerSelect : MonoBehaviour
{

    private bool GUIFunction;

    void Start()
    {
        GUIFunction = false;
    }

    void Update()
    {

    }


}
