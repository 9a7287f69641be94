using UnityEngine;
using UnityEngine.UI;

public class productionInfoListItem : MonoBehaviour {
	//used for the info queue lists in the fabricator

	public Text txt;
	public Image icon;
	public GameObject check;
	public GameObject checkBox;
	public int id = 0;

	public void toggleCheckBox () {
		// id indexes productionInfoToggle. The list is refreshed after the flip so the checkbox
		// shows the new state.
		playerBuilder.self.productionInfoToggle [id] = !playerBuilder.self.productionInfoToggle [id];
		playerBuilder.self.updateProductionInfo ();
	}

}
