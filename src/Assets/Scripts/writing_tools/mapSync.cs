/*
 * The [Command] runs on the server: it saves the game data, serializes it to JSON and broadcasts
 * it by ClientRpc, and each client replaces its data and starts loading.
 */
using UnityEngine;
using UnityEngine.Networking;

public class mapSync : NetworkBehaviour
{
    [Command]
    public void CmdSendGameData() {//take gameData and send it to other players.
        Debug.Log("sending gameData");
        dataController.saveGameData(false);
        string data = JsonUtility.ToJson(dataController.data);
        RpcLoad(data);
    }

    [ClientRpc]
    public void RpcLoad(string data) {
        Debug.Log("about to try receive");

        Debug.Log("received and loading");
        // The whole local data object is replaced before the load sequence starts.
        dataController.data = JsonUtility.FromJson<gameData>(data);
        playerBuilder.self.startLoadSequence();
    }
}
