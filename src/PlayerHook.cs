/*
 * When the lobby server loads the game scene for a player, copies the lobby player's chosen name
 * and colour into the game player's SyncVars.
 */
using UnityEngine;
using UnityEngine.Networking;
using Prototype.NetworkLobby;


public class PlayerHook : LobbyHook
{

    public override void OnLobbyServerSceneLoadedForPlayer(NetworkManager manager, GameObject lobbyPlayer, GameObject gamePlayer)
    {
        LobbyPlayer lobby = lobbyPlayer.GetComponent<LobbyPlayer>();
        Player newPlayer = gamePlayer.GetComponent<Player>();
        newPlayer.playerName = lobby.playerName;
        newPlayer.playerColor = lobby.playerColor;
    }
}
