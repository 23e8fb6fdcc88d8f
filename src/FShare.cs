/*
 * Captures the main camera's render texture and may stamp a logo from Resources in a bottom
 * corner, picked by the ball's side. It writes the image as a PNG and, outside the editor, opens
 * the Android share chooser with it. OnShare starts CaptureAndSave, which draws the overlay
 * through RenderGLStuff, writes to path and passes localized strings to OnShareTextWithImage. That
 * starts SaveAndShare, which reads the same path back through a FileProvider URI.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class FShare : MonoBehaviour
{
    /// <summary>
    /// Replaced in Awake, so any inspector value is discarded; every capture overwrites this one
    /// file, which SaveAndShare then shares.
    /// </summary>
    public string path = string.Empty;

    public FShare()
    {
    }

    public void Awake()
    {
        path = Application.persistentDataPath + "/Capture.png";
    }

    public void OnShare()
    {
        StartCoroutine(CaptureAndSave());
    }

    private IEnumerator CaptureAndSave()
    {
        // Reading pixels must wait until this frame has finished rendering.
        yield return new WaitForEndOfFrame();
        // Game time is frozen while the pixels are read and restored right after from the saved
        // scale.
        float time = Time.timeScale;
        Time.timeScale = 0.0f;
        // Width and height are read from this texture without a null check, so the main camera
        // must render into one.
        RenderTexture Render = Camera.main.targetTexture;
        // If this resource is missing the overlay is skipped and a plain capture is saved.
        Texture2D Texture = Resources.Load<Texture2D>("GooglePlay");
        RenderTexture.active = Render;
        if(Texture != null)
        {
            FieldBall ball = FindObjectOfType<FieldBall>();
            if(ball != null)
            {
                // Positive z puts the logo in the right corner; z of exactly 0 counts as left.
                bool Right = ball.transform.position.z > 0;
                Material material = new Material(Shader.Find("Unlit/Transparent"));
                material.mainTexture = Texture;
                RenderGLStuff(Render.width, Render.height, material, Texture, Right);
                Destroy(material);
            }
        }
        // RGB24 drops alpha; ReadPixels copies from RenderTexture.active, which still points at
        // the camera target here.
        Texture2D virtualPhoto = new Texture2D(Render.width, Render.height, TextureFormat.RGB24, false);
        virtualPhoto.ReadPixels(new Rect(0, 0, Render.width, Render.height), 0, 0);
        RenderTexture.active = null;
        Time.timeScale = time;
        yield return new WaitForEndOfFrame();
        byte[] bytes = virtualPhoto.EncodeToPNG();
        yield return new WaitForEndOfFrame();
        Debug.Log("Path:" + path);
        System.IO.File.WriteAllBytes(path, bytes);
        // Sharing waits, one frame per check, until the written file is visible.
        while(!System.IO.File.Exists(path))
        {
            yield return new WaitForEndOfFrame();
        }
        // The share step uses AndroidJavaClass, so it runs only outside the editor;
        // LocalizationMgr is used without a null check and must exist in the scene.
        if(Application.isEditor == false)
        {
            LocalizationMgr local = FindObjectOfType<LocalizationMgr>();
            string extraText = local.GetLocalizatedKey("TitleShare");
            string titleExtra = local.GetLocalizatedKey("TitleExtra");
            string titleExtra2 = local.GetLocalizatedKey("TitleExtra2");
            string shareText = local.GetLocalizatedKey("TitleShareCmd");
            // TitleShareCmd becomes the chooser title; the other three keys become the three lines
            // of the intent subject.
            OnShareTextWithImage(shareText, extraText, titleExtra, titleExtra2);
        }
    }

    static void RenderGLStuff(int width, int height, Material material, Texture2D source, bool Right)
    {
        material.SetPass(0);
        GL.PushMatrix();
        // With bottom = height and top = 0, y counts down from the top edge. Example: a 1920x1080
        // target and a 256x128 logo give the rect (1664, 952, 256, 128) when Right and (0, 952,
        // 256, 128) otherwise, both flush with the bottom.
        GL.LoadPixelMatrix(0, width, height, 0);
        Rect rect = Right ? new Rect(width - source.width, height - source.height, source.width, source.height) : 
            new Rect(0, height - source.height, source.width, source.height);
        Graphics.DrawTexture(rect, source, material, 0);
        GL.PopMatrix();
    }

    public void OnShareSimpleText()
    {
        LocalizationMgr local = FindObjectOfType<LocalizationMgr>();
        string extraText = local.GetLocalizatedKey("TitleShare");
        string titleExtra = local.GetLocalizatedKey("TitleExtra");
        string titleExtra2 = local.GetLocalizatedKey("TitleExtra2");
        string shareText = local.GetLocalizatedKey("TitleShareCmd");
    }

    public void OnShareTextWithImage(string titleWin, string line1, string line2, string line3)
    {
        StartCoroutine(SaveAndShare(titleWin, line1 + "\n" + line2 + "\n" + line3, string.Empty, string.Empty));
    }

    IEnumerator SaveAndShare(string titleWin, string subject, string title, string body)
    {
        yield return new WaitForEndOfFrame();
        using (AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent"))
                {
                    using (AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent"))
                    {
                        // Intent setters return the intent; these empty using blocks only release
                        // the returned references while intent stays usable.
                        using (intent.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"))) { }
                        using (intent.Call<AndroidJavaObject>("setType", "image/*")) { }
                    
                        using (intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject)) { }
                        using (intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TITLE"), title)) { }
                        using (intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body)) { }
                        using (AndroidJavaClass fileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider"))
                        {
                            using (AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
                            {
                                using (AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri"))
                                {
                                    using (AndroidJavaObject uriArray = new AndroidJavaObject("java.util.ArrayList"))
                                    {
                                        string pack = context.Call<string>("getPackageName");
                                        // getUriForFile needs a FileProvider declared with exactly
                                        // this authority, the package name plus .provider, whose
                                        // paths include the capture file.
                                        string provider = pack + ".provider";
                                        AndroidJavaObject file = new AndroidJavaObject("java.io.File", path);
                                        var imageUri = fileProvider.CallStatic<AndroidJavaObject>("getUriForFile", context, provider, file);
                                        // Lets the app picked in the chooser read the content URI.
                                        int FLAG_GRANT_READ_URI_PERMISSION = intent.GetStatic<int>("FLAG_GRANT_READ_URI_PERMISSION");
                                        intent.Call<AndroidJavaObject>("addFlags", FLAG_GRANT_READ_URI_PERMISSION);
                                        using (intent.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), imageUri)) { }
                                    }   
                                }   
                            }   
                        }

                        AndroidJavaObject jChooser = intentClass.CallStatic<AndroidJavaObject>("createChooser", intent, titleWin);
                        currentActivity.Call("startActivity", jChooser);
                    }
                }
            }
        }
    }
}
