using UnityEngine;

public class LoadSceneAdditive : MonoBehaviour {
    // Use this for initialization
    public GameObject go;
    void Start () {
#if !UNITY_2018_1_OR_NEWER
        Application.LoadLevelAdditive("Match");
#else
        UnityEngine.SceneManagement.SceneManager.LoadScene("Match", UnityEngine.SceneManagement.LoadSceneMode.Additive);
#endif
    }
	
	// Update is called once per frame
	void Update () {
	
	}
}
