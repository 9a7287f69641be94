/*
 * Pushes the server's game data to clients: a command run on the server saves dataController.data
 * and serializes it to JSON, then a client RPC sends that string to every client.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class NetworkCommands : NetworkBehaviour {

    public static NetworkCommands self;

    void Awake()
    {
        self = this;
    }

    [Command]
    public void CmdSyncGameData()
    {
        Debug.Log("sending gameData");
        dataController.saveGameData(false);
        string serializedData = JsonUtility.ToJson(dataController.data);
        RpcSyncGameData(serializedData);
    }
    [ClientRpc]
    public void RpcSyncGameData(string data)
    {
        // The host also receives this RPC, so only pure clients replace their data and start
        // loading.
        if(!isServer){
            Debug.Log("received and loading gamedata");
            dataController.data = JsonUtility.FromJson<gameData>(data);

            playerBuilder.self.startLoadSequence();
        }else{
            Debug.Log("not syncing, i am the server");
        }
        
    }

}
