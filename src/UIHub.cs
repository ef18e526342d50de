/*
 * Button handlers for the race UI. The mode and flip buttons forward to the Drone that
 * DroneControl registers on its first local frame. The win button returns players to the lobby
 * through the LobbyManager that Start finds.
 */
using UnityEngine.Networking;
using UnityEngine.UI;
using Prototype.NetworkLobby;

using UnityEngine;

public class UIHub : NetworkBehaviour
{
    public Text Infoscreen;
    public DroneControl Drone;
    public bool FlipToWin = true;
    public LobbyManager iLobbyManager;
    public GameObject WinButton;


    void Start()
    {
        iLobbyManager = GameObject.Find("LobbyManager").GetComponent<LobbyManager>();
    }

    void Update()
    {
        
    }

    public void EnableWinButton()
    {
        WinButton.SetActive(true);
    }

    public void OnClickEasy()
    {
        Drone.SetEasyMode();
    }

    public void OnClickPhysics()
    {
        Drone.SetPhysicMode();
    }

    public void OnClickFlid()
    {
        Drone.FlipBack();
    }

    public void OnClickWinner()
    {
        // isClient is also true on a host, so the server path runs only where no client is active.
        if (isClient)
        {
            iLobbyManager.SendReturnToLobby();
        }
        else
        {
            iLobbyManager.ServerReturnToLobby();
            
        }
        
    }

}
