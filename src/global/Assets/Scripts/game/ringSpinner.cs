using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public partial class ringSpinner : MonoBehaviour {
    //used for the gravibur spooling animation

    void Update() {
        // Scaling by deltaTime makes speed a rate per second rather than per frame.
        transform.Rotate(speed * Time.deltaTime);
    }
}
