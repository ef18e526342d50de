/*
 * Networked player identity and lifecycle. Name and colour are SyncVars whose hooks refresh the
 * child Text label. At Start the local player takes the scene's CameraTarget and enables itself,
 * while remote copies hide UnderCam and register with RaceControl. Enabling and disabling fire the
 * shared event plus the local or remote one. Die disables the player and schedules Respawn after
 * respawnTime seconds.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using UnityEngine.Events;


/// <summary>
/// Serializable so that UnityEvent&lt;bool&gt; handlers can be wired in the inspector.
/// </summary>
[System.Serializable]
public class ToggleEvent : UnityEvent<bool>
{

}

public class Player : NetworkBehaviour
{

    [SyncVar(hook = "OnNameChange")]
    public string playerName;

    [SerializeField]
    private ToggleEvent onToggleShared;
    [SerializeField]
    private ToggleEvent onToggleLocal;
    [SerializeField]
    private ToggleEvent onToggleRemote;

    private GameObject mainCamera;

    public Transform CameraTarget;
    public GameObject UnderCam;

    [SerializeField]
    private float respawnTime = 5f;


    public override void OnStartClient()
    {
        // Applies the synced values already present when the object is created on this client.
        GetComponentInChildren<Text>().text = playerName;
        GetComponentInChildren<Text>().color = playerColor;
    }

    void Start()
    {
        if (!isLocalPlayer)
        {
            // RaceControl.iPlayer is also set by each remote copy and by the local drone's first
            // Update, so it holds whichever ran last.
            GameObject.Find("RaceControl").GetComponent<RaceControl>().iPlayer = GetComponent<Player>();
            UnderCam.SetActive(false);
            return;
        }
       
        GetComponentInChildren<Text>().text = playerName;
        GetComponentInChildren<Text>().color = playerColor;

        mainCamera = Camera.main.gameObject;
        CameraTarget = GameObject.Find("CameraTarget").GetComponent<Transform>();

        EnablePlayer();
    }

    void DisablePlayer()
    {
        if (isLocalPlayer)
        {
            mainCamera.SetActive(true);
        }

        onToggleShared.Invoke(false);

        if (isLocalPlayer)
        {
            onToggleLocal.Invoke(false);
        }
        else
        {
            onToggleRemote.Invoke(false);
        }
    }

    void EnablePlayer()
    {
        if (isLocalPlayer)
        {
            // Parents the camera target to the drone at its origin, so the target follows it.
            CameraTarget.parent = transform;
            CameraTarget.localPosition = new Vector3(0, 0, 0);
        }

        onToggleShared.Invoke(true);

        if (isLocalPlayer)
        {
            onToggleLocal.Invoke(true);
        }
        else
        {
            onToggleRemote.Invoke(true);
        }
    }

    public void Die()
    {
        DisablePlayer();
        // Invoke looks the method up by name, so renaming Respawn breaks the respawn without a
        // compile error.
        Invoke("Respawn", respawnTime);
    }

    void Respawn()
    {
        if (isLocalPlayer)
        {
            Transform spawnPoint = NetworkManager.singleton.GetStartPosition();
            transform.position = spawnPoint.position;
            transform.rotation = spawnPoint.rotation;
        }

        EnablePlayer();
    }


    [SyncVar(hook = "OnColorChange")]
    public Color playerColor;

    void OnNameChange(string value)
    {
        // A UNET SyncVar hook replaces the automatic assignment, so the hook must store the value
        // itself.
        playerName = value;
        GetComponentInChildren<Text>().text = value;
    }

    void OnColorChange(Color value)
    {
        playerColor = value;
        GetComponentInChildren<Text>().color = value;
    }
}
