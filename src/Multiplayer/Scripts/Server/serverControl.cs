/*
 * A NetworkManager subclass that starts the matchmaker on Start and shows the match host and port.
 * hostGame hides both buttons and requests a match. Its callback then either starts listening and
 * hosting or restores the host button, and OnMatchDestroy destroys each listed player object and
 * resets the buttons.
 */
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using Prototype.NetworkLobby;

#region Server Control

public class serverControl : NetworkManager
{
    public GameObject settingsMenu;

    public GameObject hostButton;
    public GameObject stopButton;

    public Text address;
    public Text port;

    private void Start()
    {
        NetworkManager.singleton.StartMatchMaker();
        address.text = matchHost;
        port.text = matchPort.ToString();
    }

    #region Host Game

    public void hostGame()
    {
        hostButton.SetActive(false);
        stopButton.SetActive(false);

        // Requests a listed match of up to 4 players under matchName, with an empty password. The
        // result arrives in OnInternetMatchCreate, and neither button shows until then.
        NetworkManager.singleton.matchMaker.CreateMatch(matchName, 4, true, string.Empty, string.Empty, string.Empty, 0, 0, OnInternetMatchCreate);
    }

    private void OnInternetMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success)
        {
            Debug.Log("Create match succeeded");
            MatchInfo hostInfo = matchInfo;
            // On success the server listens with the returned match info before the host starts.
            // On failure the host button comes back so hosting can be tried again.
            NetworkServer.Listen(hostInfo, 9000);

            NetworkManager.singleton.StartHost(hostInfo);

            stopButton.SetActive(true);
        }
        else
        {
            Debug.LogError("Create match failed");

            hostButton.SetActive(true);
            stopButton.SetActive(false);
        }
    }

    public void OnMatchDestroy(bool success, string extendedInfo)
    {
        for (int i = 0; i < player.allPLayers.Count; i++)
        {
            Destroy(player.allPLayers[i].gameObject);
        }

        hostButton.SetActive(true);
        stopButton.SetActive(false);
    }

    #endregion

    #region Join Game

    public void JoinGame()
    {
        StartClient();
    }

    #endregion

    private void Update()
    {
    }
}

#endregion
