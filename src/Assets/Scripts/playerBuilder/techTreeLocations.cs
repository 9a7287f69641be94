using UnityEngine;

// The research tree panel. LoadClick shows the tree as loaded: the saved progress itself is
// copied into builderUI.techs by playerBuilder.loadResearch (DataController piece).
public class techTreeLocations : MonoBehaviour
{
    public static techTreeLocations self;

    void Awake()
    {
        self = this;
    }

    public void LoadClick()
    {
        builderUI.self.updateResearchMenu();
    }
}
