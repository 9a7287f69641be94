/*
 * Lists, hosts and joins matchmaker games, and shows the match list as pooled UI rows.
 * RetrieveServers fills the list through the ShowServers callback. Host and Join pass their
 * results to OnMatchCreateAttempt and OnMatchJoinAttempt, which start the host or the client and
 * then change the scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.Networking.Types;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NetworkController : NetworkManager {

    public Scrollbar scroller;
    public RectTransform viewport;
    float viewHeight = 300;
    float lineHeight = 30;
    Color even = new Color(0, 0, 0, .3f);
    Color odd = new Color(0, 0, 0, .15f);
    List<NetworkServerLine> lines = new List<NetworkServerLine>();

    public GameObject ServerLinePrefab;

    public static NetworkManager networkManager;

    void Awake()
    {
        networkManager = this;
    }

    private void RetrieveServers()
    {
        // Asks for the first page of up to six matches, leaving out private ones; the results
        // arrive later in ShowServers.
        networkManager.matchMaker.ListMatches(0, 6, string.Empty, true, 0, 0, ShowServers);
    }

    private void ShowServers(bool success, string extendedInfo, List<MatchInfoSnapshot> matches)
    {
        scroller.value = 0;

        // Rows are pooled: all of them are hidden first, then one row is reused or created for
        // each match. With 3 matches and 5 existing rows, rows 0-2 are shown and rows 3-4 stay
        // hidden.
        for(int i = 0; i < lines.Count; i ++){
            lines[i].gameObject.SetActive(false);
        }

        for(int i = 0; i < matches.Count; i++){
            if(i < lines.Count){
                lines[i].gameObject.SetActive(true);
            }else{
                GameObject go = Instantiate(ServerLinePrefab, viewport, false);
                lines.Add(go.GetComponent<NetworkServerLine>());
            }
            // Row 0 gets the lighter odd colour (alpha .15) and row 1 the darker even colour (.3),
            // and so on alternately.
            lines[i].Populate(matches[i], i % 2 == 0 ? odd : even );
        }

         


    }

    private void Disconnect()
    {
       
    }

    void Join(NetworkID networkId)
    {
        matchMaker.JoinMatch(networkId, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchJoinAttempt);
    }

    void Host()
    {
        matchMaker.CreateMatch("Server Name", 4, true, string.Empty, string.Empty, string.Empty, 0, 0, OnMatchCreateAttempt);
    }

    void OnMatchCreateAttempt(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success == true)
        {
            Debug.Log("match successfully created");
            MatchInfo hostInfo = matchInfo;
            // Listens on port 9000 using the match's info before starting the host;
            // ServerChangeScene then moves connected clients along with it.
            NetworkServer.Listen(hostInfo, 9000);
            StartHost(hostInfo);
            ServerChangeScene("singleplayer");
        }else{
            Debug.Log("OH NO!!! - match failed to create");
        }
    }

    void OnMatchJoinAttempt(bool success, string extendedInfo, MatchInfo matchInfo)
    {
        if (success == true)
        {
            Debug.Log("match successfully joined");
            MatchInfo hostInfo = matchInfo;
            StartClient(hostInfo); //a joiner is the host's client, not a second host
            ServerChangeScene("singleplayer");
        }
        else{
            Debug.Log("OH NO!!! - match failed to create");
        }
    }

    



}
