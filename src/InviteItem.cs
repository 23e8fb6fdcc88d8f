/*
 * Row for one user in an invite list, showing a name and a toggle and loading the user's picture
 * only while the row lies inside ParentTransform's rect. Each load is requested through
 * User.LoadPicture and answered once through the onLoadedImg event, and the texture is freed when
 * the row leaves that rect.
 */
using UnityEngine;
using UnityEngine.UI;

public class InviteItem : MonoBehaviour
{
    public Text Name;
    public Toggle Toggle;
    public Image Image;

    public RectTransform ParentTransform;

    public User user;


    public bool spriteDemanded;
    public bool isVisible;

    void OnDestroy(){
        user.onLoadedImg -= User_onLoadedImg;
        user.RemoveTexture();
    }

    public bool IsChecked()
    {
        return Toggle.isOn;
    }

    public void SetInfo(string name , bool toogle, User user)
    {
        Name.text = name;
        Toggle.isOn = toogle;
        this.user = user;

    }

    void CreateSprite(Texture2D img)
    {
        if (img != null)
        {
            Rect rect = new Rect(0, 0, img.width, img.height);
            // The sprite covers the whole texture with a centred pivot.
            this.Image.sprite = Sprite.Create(img, rect, new Vector2(0.5f, 0.5f));
        }
    }

    void Update()
    {
        if (ParentTransform != null)
        {
            // Only the row's pivot is tested: it is moved into ParentTransform's local space and
            // checked against that rect.
            Vector2 positionLocal = ParentTransform.InverseTransformPoint(this.transform.position);
            if (ParentTransform.rect.Contains(positionLocal))
            {
                isVisible = true;
                if (!spriteDemanded)
                {
                    spriteDemanded = true;
                    user.onLoadedImg += User_onLoadedImg;
                    user.LoadPicture(this);
                }
            }
            else if (this.user.texture != null)
            {
                // Clearing spriteDemanded lets the picture be requested again when the row comes
                // back into view.
                spriteDemanded = false;
             	isVisible = false;
                Destroy(user.texture);
            }
        }
    }

    void User_onLoadedImg(User user)
    {
        user.onLoadedImg -= User_onLoadedImg;
        // If the row was out of view when the image arrived, the texture is discarded rather than
        // shown.
        if (!isVisible)
        {
            Destroy(user.texture);
        }
        else
        {
            CreateSprite(user.texture as Texture2D);
        }
    }
}
