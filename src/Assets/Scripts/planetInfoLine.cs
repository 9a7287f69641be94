/*
 * Holds the title and value texts for one planet info row.
 */
using UnityEngine;
using UnityEngine.UI;

public class planetInfoLine : MonoBehaviour{
    public Text title;
    public Text value;
}
