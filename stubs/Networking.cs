// Stand-in for Unity's networking (UnityEngine.Networking): only the members that src/ and host/ call.
// One process plays server and client, so [Command] and [ClientRpc] methods run where they are called; no sockets.
using System;
using System.Collections.Generic;

namespace UnityEngine.Networking;

public class SyncVarAttribute : Attribute
{
    public string hook;
}

public class CommandAttribute : Attribute
{
}

public class ClientRpcAttribute : Attribute
{
}

public class NetworkBehaviour : MonoBehaviour
{
    public bool isLocalPlayer;
    public bool isClient;

    public virtual void OnStartClient()
    {
    }
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton;
    public string networkAddress = "localhost";
    public bool clientStarted;
    public List<Transform> startPositions = new List<Transform>();

    public NetworkManager()
    {
        singleton = this;
    }

    public void StartClient()
    {
        clientStarted = true;
        Debug.Log("Client started for " + networkAddress);
    }

    public Transform GetStartPosition() => startPositions[0];
}

public class NetworkDiscovery : MonoBehaviour
{
    public bool running;

    public virtual void OnReceivedBroadcast(string fromAddress, string data)
    {
    }

    public void StopBroadcast()
    {
        running = false;
        Debug.Log("Broadcast stopped");
    }
}
