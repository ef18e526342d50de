/*
 * Joins the first LAN game it hears: on a broadcast it points the NetworkManager at the sender and
 * starts a client, then stops listening in the next LateUpdate.
 */
using UnityEngine;
using UnityEngine.Networking;

public class MyNetworkDiscovery : NetworkDiscovery
{
    bool end = false;


    public override void OnReceivedBroadcast(string fromAddress, string data)
    {
        Debug.Log("Broadcast recieved from" + fromAddress + " data:" + data);


        NetworkManager.singleton.networkAddress = fromAddress;
        NetworkManager.singleton.StartClient();
        
        end = true;

    }




    private void LateUpdate()
    {
        if (end)
        {
            StopBroadcast();
            end = false;
        }
    }

}
