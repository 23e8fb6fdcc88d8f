/*
 * Picks the training level at scene start, instantiates it if one is named, and gives the game
 * this loader's UIController.
 */
using UnityEngine;

public class TrainingLoader : MonoBehaviour
{
    public UIController controller;
    Vector3 gravity;

    public string toLoadLevel = string.Empty;
    void Awake()
    {
        // A level already set in GameSetup wins; toLoadLevel is only a fallback.
        if (string.IsNullOrEmpty(GameSetup.TrainingLevel))
        {
            GameSetup.TrainingLevel = toLoadLevel;
        }
       
        BaseGame game=null;
        if (string.IsNullOrEmpty(GameSetup.TrainingLevel))
        {
            game = GameObject.FindObjectOfType<BaseGame>();
        }
        else
        {
            // The prefab is placed under the loader's old parent and the loader moves inside it;
            // with no level name, a BaseGame already in the scene is used.
            GameObject go = Instantiate(Resources.Load(GameSetup.TrainingLevel)) as GameObject;
            go.transform.parent = this.transform.parent;
            transform.parent = go.transform;
            game = go.GetComponentInChildren<BaseGame>();
        }
        if (game != null)
            game.UIController = controller;
    }
    void Start()
    {
    }
}
