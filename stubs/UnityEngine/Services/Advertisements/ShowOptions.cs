// Stand-in of the Unity engine: UnityEngine.Advertisements.ShowOptions (keeps the result callback).
using System;

namespace UnityEngine.Advertisements
{
    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }
}
