/*
 * Loads a button's image only while its rect is near a reference rect, and frees the image once it
 * moves away. Begin turns on the per-frame overlap test and disables button navigation. When the
 * rects overlap, Update starts MyUpdate through a ManagedCoroutine; once loading has finished and
 * they stop overlapping, it stops the coroutine and destroys the texture and sprite. MyUpdate uses
 * the copy cached under persistentDataPath if there is one, or else downloads and caches the
 * bytes, then sets the sprite and restores navigation. End repeats the cleanup when the object is
 * destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadImageFromUrl : MonoBehaviour
{
    public Texture2D texture;
    public string URL;
    private ManagedCoroutine stoppable;

    public RectTransform ToCompareRect;
    public RectTransform MyRect;
    private bool loaded = false;
    private Image image;

    public Sprite sprite;
    private ManagedCoroutine managed;

    public void Begin(RectTransform ToCompareRect, RectTransform MyRect)
    {
        this.ToCompareRect = ToCompareRect;
        this.MyRect = MyRect;
        
        started = true;

        // turn all disable
        Button button = this.GetComponent<Button>();
        Navigation nav = button.navigation;
        nav.mode = Navigation.Mode.None;
        button.navigation = nav;
    }

    private Rect GetRectInWorldSpace(RectTransform rect, Color color)
    {
        Vector3[] corners = new Vector3[4];
        rect.GetWorldCorners(corners);
        var bottomLeft = corners[0];
        var topLeft = corners[1];
        var bottomRight = corners[3];
        var topRight = corners[2];
        // The rect starts at the top-left corner with a negative height, so its area spans
        // downward; this is why Overlaps is called with allowInverse.
        return new Rect(new Vector2(topLeft.x, topLeft.y), new Vector2(bottomRight.x - topLeft.x, -Mathf.Abs(bottomRight.y - topLeft.y)));
    }

    IEnumerator MyUpdate()
    {
        bool fromDisk = false;

        // With its scheme removed, a URL of host/img.png is cached as
        // persistentDataPath/host/img.png.
        string localName = Application.persistentDataPath + "/" + URL;
        localName = localName.Replace("http://", string.Empty);
        localName = localName.Replace("https://", string.Empty);

        string path = System.IO.Path.GetDirectoryName(localName);

        WWW www;
        if (System.IO.Directory.Exists(path) && System.IO.File.Exists(localName))
        {

            // In the editor the image is still requested from URL, but fromDisk stays true, so
            // nothing is written back.
            if (Application.isEditor)
            {
                www = new WWW(URL);
            }
            else
            {
                www = new WWW("file://" + localName);
            }
            fromDisk = true;
        }
        else
        {
            www = new WWW(URL);
            fromDisk = false;
        }


        while (!www.isDone)
        {
            yield return new WaitForEndOfFrame();
        }

        texture = www.texture;
        yield return new WaitForEndOfFrame();
        image = this.GetComponent<Image>();
        image.preserveAspect = true;
        sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        yield return new WaitForEndOfFrame();
        image.sprite = sprite;

        // Only fresh downloads that reported no error are written to the cache.
        if (!fromDisk && string.IsNullOrEmpty(www.error))
        {
            if (!System.IO.Directory.Exists(path))
            {
                System.IO.Directory.CreateDirectory(path);
            }

            System.IO.File.WriteAllBytes(localName, www.bytes);
        }
        // turn on
        Button button = this.GetComponent<Button>();
        Navigation nav = button.navigation;
        nav.mode = Navigation.Mode.Automatic;
        button.navigation = nav;

        loaded = true;
    }

    bool started = false, loading = false;

    // Update is called once per frame
    void Update()
    {
        if (!started)
            return;

        Rect r1, r2;
        r1 = GetRectInWorldSpace(ToCompareRect, Color.red);
        r2 = GetRectInWorldSpace(MyRect, Color.yellow);

        // For a height of -400, expand is -100, and the reference rect grows by 100 units above
        // its top, so overlap begins a little earlier.
        float expand = r1.height * 0.5f * 0.5f;
        r1 = new Rect(r1.x, r1.y - expand, r1.width, r1.height + expand);

        bool overlaps = r1.Overlaps(r2, true);

        // loading stays true until the unload branch, so frames that keep overlapping start only
        // one coroutine.
        if (!loading && overlaps)
        {
            managed = new ManagedCoroutine(MyUpdate());
            StartCoroutine(managed.Start());
            loading = true;
        }
        else if (!overlaps && loaded)
        {
            // turn all disable
            Button button = this.GetComponent<Button>();
            // Unloading waits for loaded, so leaving the area mid-download does nothing until
            // MyUpdate finishes.
            Navigation nav = button.navigation;
            nav.mode = Navigation.Mode.None;
            button.navigation = nav;

            if(managed != null)
            {
                managed.Stop();
                managed = null;
            }

            // unload
            if (texture != null)
                Destroy(texture);
            if (sprite != null)
            {
                image.sprite = null;
                Destroy(sprite);
            }
            loading = false;
            loaded = false;
        }
    }

    public void End()
    {
        if(managed != null)
        {
            managed.Stop();
            managed = null;
        }
        if(stoppable != null)
        {
            stoppable.Stop();
            stoppable = null;
        }
        if (texture != null)
            Destroy(texture);
        if(image != null)
        {
            if (image.sprite != null)
                Destroy(image.sprite);
            image.sprite = null;
        }
    }

    void OnDestroy()
    {
        End();
    }
}
