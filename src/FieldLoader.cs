/*
 * Reads the chosen map from GameSetup on Awake, makes sure the asset bundle named scene is loaded
 * through AssetBundleLoaderMgr, then loads the scenes, and releases its bundle through the same
 * manager on destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class FieldLoader : MonoBehaviour {
    string ambient;
    AssetBundle bundle;

    void Awake()
    {
        // GameSetup.Map must contain a slash, or MapParse[1] is out of range. Example: "Ice/Arena"
        // gives ambient ice_scene and obj Arena_p.
        string[] MapParse = GameSetup.Map.Split(new char[] { '/' });
        ambient = MapParse[0].ToLower();
        string obj = MapParse[1] + "_p";
        ambient += "_scene";
        Load(ambient, obj);
    }

    private void OnDestroy()
    {
        if (bundle != null)
        {
            AssetBundleLoaderMgr.RemoveBundle(bundle);
            bundle = null;
        }
    }

    void SetStatic(GameObject go)
    {
        List<GameObject> ToSetInside = new List<GameObject>();
        // Only direct children are marked static and combined, with go as the batching root.
        foreach(Transform t in go.transform)
        {
            ToSetInside.Add(t.gameObject);
            t.gameObject.isStatic = true;
        }
        
        StaticBatchingUtility.Combine(ToSetInside.ToArray(), go);
        
    }

    public IEnumerator SetActive(Scene scene)
    {
        // The loop yields exactly once, so the active scene switches one frame later.
        for(int i = 0; i < 1;)
        {
            i++;
            yield return null;
        }
        SceneManager.SetActiveScene(scene);
    }

    void Load(string ambient, string obj)
    {
        if (AssetBundleLoaderMgr.bundles.ContainsKey("scene") == false)
            AssetBundleLoaderMgr.LoadBundle("scene");
        SceneManager.LoadScene("prehistoria_scene", LoadSceneMode.Single);
        SceneManager.LoadScene("scene");
    }
}
