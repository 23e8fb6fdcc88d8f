using System;
using UnityEngine;
using System.Collections.Generic;
#if UNITY_STORE
using UnityEngine.UI;
#endif

[Serializable]
public class AssetBundleData
{
	public List<string> AssetBundleFiles = new List<string>();
	public List<string> LoadingVideos = new List<string>();
}
