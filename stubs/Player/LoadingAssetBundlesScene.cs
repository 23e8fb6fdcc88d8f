// Stand-in of the Unity player: the objects of the first scene, LoadingAssetBundles, with the
// components, parent/child places and inspector fields that the scripts read.
using UnityEngine;

public static class LoadingAssetBundlesScene
{
    public static void Build()
    {
    }
}
