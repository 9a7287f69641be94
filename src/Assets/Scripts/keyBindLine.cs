/*
 * Row for one key binding; clicking starts a rebind for that id and opens the confirm prompt.
 */
using UnityEngine;
using UnityEngine.UI;

public class keyBindLine : MonoBehaviour{
    public Text title;
    public Text txt;
    public int id;

    public void bindKey(){
        options.self.rebindKey(id);
        TitleMenuController.self.OpenKeybindConfirm();
    }
}
