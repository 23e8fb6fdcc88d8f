/*
 * Shows one leaderboard row (name, level, rank) and loads the user's picture only while the row is
 * near the visible area of its parent. Update tests the row's position against the parent rect
 * widened by extent, requests the picture once, and subscribes to its load event. When the row
 * moves away, the texture is destroyed and spriteDemanded is reset so the picture can be requested
 * again. Rows belonging to the logged-in user are skipped by this loading.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreItem : MonoBehaviour {

    public Text Name;
    public Text Points;
    public Text Index;
    public Image Image;

    public bool isUser = true;

    public RectTransform ParentTransform;
    Rect finalRect = new Rect();
    /// <summary>
    /// Margin in parent-local units added above and below the parent rect, so pictures start
    /// loading before a row scrolls into view.
    /// </summary>
    float extent = 100;

    public Score score;

    public bool CleanTexture = false;

    // Use this for initialization
    void Start()
    {
        facebook = FindObjectOfType<FacebookAPI>();
    }

    void OnDestroy()
    {
        if (spriteDemanded)
            score.user.onLoadedImg -= User_onLoadedImg;
        // ScoreMgr.Clear sets CleanTexture when this user is absent from the new score list, so
        // the user's texture is removed together with the row.
        if (CleanTexture)
        {
            score.user.RemoveTexture();
        }
    }

    public void SetInfo(bool isUser, string index, Score score)
    {
        this.score = score;

        this.Name.text = score.user.name.ToUpper();
        this.Points.text = ("Lvl:" + score.score.ToString()).ToUpper();
        this.Index.text = index;

        if (score.user.texture != null)
        {
            CreateSprite(score.user.texture as Texture2D);
        }
    }
    
    void CreateSprite(Texture2D img)
    {
        if (img != null && this.Image != null)
        {
            this.Image.sprite = Sprite.Create(img, new Rect(0, 0, img.width, img.height), new Vector2(0.5f, 0.5f));
        }
    }
    
    public bool spriteDemanded;
    public bool isVisible;

    FacebookAPI facebook;
	// Update is called once per frame
	void Update ()
    {
        if (facebook == null || facebook.data == null || facebook.data.user == null)
            return;

        if (ParentTransform != null && facebook.data.user != null && score.user != null && facebook.data.user.id != score.user.id)
        {
            Vector2 myPos = ParentTransform.InverseTransformPoint(this.transform.position);

            Rect currentRect = ParentTransform.rect;
            // For example, a parent rect at y -200 with height 400 and extent 100 becomes y -300
            // with height 600.
            finalRect.Set(currentRect.x, currentRect.y - extent, currentRect.width, currentRect.height + 2.0f * extent);

            if(finalRect.Contains(myPos))
            {
                isVisible = true;

                if (!spriteDemanded && score.user.picture != null && score.user.picture.data != null && !string.IsNullOrEmpty(score.user.picture.data.url))
                {
                    spriteDemanded = true;
                    score.user.onLoadedImg += new User.UserEvent(User_onLoadedImg);
                    score.user.LoadPicture(this);
                }
            }
            else if (score.user.texture != null)
            {
                spriteDemanded = false;
                isVisible = false;
                Destroy(score.user.texture);
            }
        }
	}

    void User_onLoadedImg(User user)
    {
        // Unsubscribes first, so each request delivers at most once. A picture that arrives after
        // the row has left view is destroyed instead of shown.
        user.onLoadedImg -= new User.UserEvent(User_onLoadedImg);
        if (!isVisible)
        {
            Destroy(user.texture);
            return;
        }
        CreateSprite(user.texture as Texture2D);
    }
}
