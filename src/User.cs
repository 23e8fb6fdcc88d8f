/*
 * Fills a user record from JSON through its serializable fields and loads its picture: LoadPicture
 * runs a coroutine on the given MonoBehaviour that downloads picture.data.url, keeps the texture
 * when there is no error, and then raises onLoadedImg. RemoveTexture destroys that texture and
 * clears the field.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// A Facebook user as the Graph API gives it (id, name, picture{data{url}}) and the picture once loaded.
/// </summary>
[Serializable]
public class User
{
    [Serializable]
    public class PictureData
    {
        public string url;
    }

    [Serializable]
    public class Picture
    {
        public PictureData data;
    }

    public delegate void UserEvent(User user);

    public event UserEvent onLoadedImg;

    public string id;
    public string name;
    public Picture picture;

    [NonSerialized]
    public Texture texture;

    public void LoadPicture(MonoBehaviour mono)
    {
        mono.StartCoroutine(LoadPictureCoroutine());
    }

    IEnumerator LoadPictureCoroutine()
    {
        if (picture == null || picture.data == null || string.IsNullOrEmpty(picture.data.url))
        {
            yield break;
        }
        WWW www = new WWW(picture.data.url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            texture = www.texture;
        }
        www.Dispose();
        // This is raised after a failed download too, with texture left as it was; a missing url
        // ends the coroutine before this point, so the event is not raised then.
        if (onLoadedImg != null)
        {
            onLoadedImg(this);
        }
    }

    public void RemoveTexture()
    {
        if (texture != null)
        {
            UnityEngine.Object.Destroy(texture);
        }
        texture = null;
    }
}
