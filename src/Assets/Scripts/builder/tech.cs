using System.Collections.Generic;

// One entry of the research tree (builderUI.techs): researched when progress reaches length.
public class tech
{
    public string title;
    public string description;
    public int progress;
    public int length;
    public List<int> sequels = new List<int>(); //techs this one unlocks
    public int arbitraryNumber; //tier shown on the research button
}
