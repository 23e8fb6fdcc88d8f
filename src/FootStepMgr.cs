/*
 * Spawns pooled footprints under a character's feet. Start picks the prefab for the current
 * GameSetup.TerrainType and fills the pool. Update places a print whenever the feet touch the
 * Terrain layer after moving far enough from the last one. Each FootPrint hands itself back
 * through OnDie.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class TerrainPrefabData
{
    public GameSetup.TERRAIN_TYPE TerrainType;
    public string Path;
}

public class FootStepMgr : MonoBehaviour
{

    public List<TerrainPrefabData> terrainData;
    public GameObject goToInstantiate;

    public int MaxSteps = 7;
    public Transform feet;
    public float collisionDistance = 0.01f;
    /// <summary>
    /// Squared distance: 0.25 means the feet must move more than 0.5 units from the last print.
    /// </summary>
    public float SQRMinDist = 0.25f;
    public List<FootPrint> MyPull = new List<FootPrint>();

    private GameObject last;

    private GameSetup setup;
    private int layer;

    void Start()
    {
        layer = LayerMask.GetMask("Terrain");
        setup = FindObjectOfType<GameSetup>();
        //Find the correct step depending of the ground Currently Active
        bool AnyTerrain = false;
        for(int i = 0; i < terrainData.Count; i++)
        {
            if(terrainData[i].TerrainType == GameSetup.TerrainType)
            {
                goToInstantiate = Resources.Load(terrainData[i].Path) as GameObject;
                AnyTerrain = true;
                break;
            }
        }
        // When no entry matches the current terrain the first entry is used; with an empty list
        // the inspector prefab is kept.
        if(!AnyTerrain && terrainData.Count > 0)
        {
            goToInstantiate = Resources.Load(terrainData[0].Path) as GameObject;
        }
        CreatePool();
    }

    //Init all the steps of the pool
    void CreatePool()
    {
        if (goToInstantiate == null)
            return;
        for (int i = 0; i < MaxSteps; i++)
        {
            GameObject go = Instantiate(goToInstantiate);
            FootPrint print = go.GetComponentInChildren<FootPrint>();
            if(print != null)
                print.onDie = OnDie;
            go.SetActive(false);
            MyPull.Add(print);
        }
    }

    public void OnDie(FootPrint print)
    {
        print.gameObject.SetActive(false);
        // Returned prints go to the end while GetFromPool takes index 0, so the longest idle print
        // is reused first.
        MyPull.Add(print);
    }

    //Get an idle step to instantiate
    public FootPrint GetFromPool()
    {
        if (MyPull.Count > 0)
        {
            FootPrint print = MyPull[0];
            MyPull.RemoveAt(0);
            return print;
        }
        return null;
    }

    //Watch if we are in ground and the last step already change we create another
    void Update()
    {
        if (last == null || (last.transform.position - feet.transform.position).sqrMagnitude > SQRMinDist)
        {
            RaycastHit hit;
            // The ray starts at the feet and reaches only collisionDistance down, so prints appear
            // only when the feet are practically on the ground.
            if (Physics.Raycast(feet.transform.position, -Vector3.up, out hit, collisionDistance, layer))
            {
                FootPrint print = GetFromPool();
                // When the pool is empty no print is placed and last stays unchanged, so the next
                // frame tries again.
                if (print)
                {
                    print.Use();
                    print.transform.position = feet.transform.position;
                    // Orientation follows this object, not the feet transform.
                    print.transform.rotation = transform.rotation;
                    print.transform.localScale = Vector3.one;
                    last = print.gameObject;
                }

            }
        }
    }
}
