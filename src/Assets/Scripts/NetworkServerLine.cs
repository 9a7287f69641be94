/*
 * Fills one match-list row with the match name, a player count such as "2/4", and a join button
 * bound to that match's network id.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking.Types;
using UnityEngine.Networking.Match;

public class NetworkServerLine : MonoBehaviour {

    public Text serverInfoText;
    public Text slotInfo;
    public Button joinButton;

    public void Populate (MatchInfoSnapshot match, Color c) {
        serverInfoText.text = match.name;
        slotInfo.text = match.currentSize.ToString() + "/" + match.maxSize.ToString();
        NetworkID networkID = match.networkId;
        // Rows are reused, so old join handlers are cleared before the new id is bound.
        joinButton.onClick.RemoveAllListeners();
        joinButton.onClick.AddListener(() => JoinMatch(networkID));

        GetComponent<Image>().color = c;

    }

    void JoinMatch(NetworkID networkID)
    {
        titleUI.self.attemptJoinMatch(networkID);
    }
}
