using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class player : NetworkBehaviour
{
    public static List<player> allPLayers = new List<player>();
    public static player self;

    public static bool waitingToLoad = false;
    public static bool receiving = false;
    cord lastp;

    void Start()
    {
        allPLayers.Add(this);

        if (isLocalPlayer)
        {
            self = this;

            //store this whole thing to player, multiplayer mode, not the instance, its static (aka shared.. all instances of player share this info)
            playerBuilder.self.multiplayer = true;
            if (isServer) playerBuilder.self.serverHost = true;
            else playerBuilder.self.serverHost = false;
        }
        else if (isServer)
        {
            //if i'm not the local player, but i am the server, a new client joined from somewhere: sync my gameData with it (a client has no data to send)
            self.CmdSyncGameData();
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            // Every player instance polls the mouse, so only the locally owned one may send the
            // click to the server.
            if (!isLocalPlayer) return;

            CmdTryMouseDown(playerBuilder.self.p, playerBuilder.self.placingType, playerBuilder.self.placingNumber);
            lastp = playerBuilder.self.p;
        }
        else if (Input.GetKey(KeyCode.Mouse0) && !cord.same(lastp, playerBuilder.self.p))
        {
            // While the button is held, another placement is sent only when the cursor has moved
            // to a different cord than the last one sent.
            if (!isLocalPlayer) return;
            CmdTryMouseDown(playerBuilder.self.p, playerBuilder.self.placingType, playerBuilder.self.placingNumber);
            lastp = playerBuilder.self.p;
        }
    }

    //server -- sync my gameData with whoever joined
    [Command]
    public void CmdSyncGameData()
    {
        Debug.Log("sending gameData");
        dataController.saveGameData(false);
        string dataToSend = JsonUtility.ToJson(dataController.data);
        RpcSyncGameData(dataToSend);
    }

    //client --get gameData and accept it
    [ClientRpc]
    public void RpcSyncGameData(string data)
    {
        // The host is also a client and receives this Rpc, but it already holds the data, so it
        // must not reload.
        if (!isServer)
        {
            Debug.Log("received and loading gamedata");
            dataController.data = JsonUtility.FromJson<gameData>(data);

            //auto-load it
            playerBuilder.self.startLoadSequence();
        }
        else
        {
            Debug.Log("not syncing, i am the server");
        }
    }

    [ClientRpc]
    void RpcTryMouseDown(cord pos, int type, int num)
    {
        playerBuilder.self.tryMouseDown(pos, type, num, 0, false);
    }

    /// <summary>
    /// Placement runs on no machine directly: it goes to the server and is broadcast to every
    /// client, the sender included.
    /// </summary>
    [Command]
    void CmdTryMouseDown(cord pos, int type, int num)
    {
        //server, send rpc to clients
        RpcTryMouseDown(pos, type, num);
    }

    public void setSpeed(float spd)
    {
        CmdChangeSpeed(spd);
    }
    /// <summary>
    /// Speed changes take the same server-then-broadcast route so all clients apply it.
    /// </summary>
    [Command]
    void CmdChangeSpeed(float spd)
    {
        RpcChangeSpeed(spd);
    }

    [ClientRpc]
    void RpcChangeSpeed(float spd)
    {
        builderUI.self.setSpeed(spd);
    }

}
