/*
 * Writes the application version as V(version) into this object's Text, if it has one.
 */
using UnityEngine;
using UnityEngine.UI;
public class GameVersion : MonoBehaviour {
    Text text;
    void Start()
    {
        text = GetComponent<Text>();
        if (text!=null)
        {
            text.text = "V(" + Application.version + ")";
        }
    }
}
