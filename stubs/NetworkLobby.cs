// Stand-in for the Network Lobby package (Prototype.NetworkLobby): only the members that src/ and host/ call.
using UnityEngine;
using UnityEngine.Networking;

namespace Prototype.NetworkLobby;

public class LobbyHook : MonoBehaviour
{
    public virtual void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
    {
    }
}

public class LobbyPlayer : MonoBehaviour
{
    public string playerName;
    public Color playerColor;
}

public class LobbyManager : NetworkManager
{
    public string lobbyScene = "Lobby";
    public string networkSceneName = "Game";

    // The game scene is loaded for a player: the LobbyHook on this object hands the lobby player's settings on.
    public void OnLobbyServerSceneLoadedForPlayer(GameObject lobbyPlayer, GameObject gamePlayer)
    {
        GetComponent<LobbyHook>().OnLobbyServerSceneLoadedForPlayer(this, lobbyPlayer, gamePlayer);
    }

    public void ServerReturnToLobby()
    {
        networkSceneName = lobbyScene;
        Debug.Log("Server returns to the lobby scene");
    }

    public void SendReturnToLobby()
    {
        Debug.Log("Client asks the server to return to the lobby");
        ServerReturnToLobby();
    }
}
