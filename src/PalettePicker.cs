/*
 * Lets the player pick a color in two ways: by clicking an opaque pixel of a palette image, or by
 * moving three RGB sliders. Either way, the result is stored in color, OnChangeColor subscribers
 * are notified at once, and the ToColor coroutine starts. ToColor fades the MySelectedColor swatch
 * to the new color while writing each intermediate value back into the sliders. The ignore flag is
 * raised around those writes so the slider listeners added in Awake do not treat them as user
 * input and restart the fade.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;

public class PalettePicker : MonoBehaviour, IPointerClickHandler
{
    public Texture2D texture;
    public Sprite sprite;
    public Image image;
    public Color color;

    public Image MySelectedColor;

    public Slider R;
    public Slider G;
    public Slider B;

    public delegate void OnCallback(PalettePicker picker);
    public OnCallback OnChangeColor;

    /// <summary>
    /// True only while ToColor is writing slider values; OnChange does nothing during that window.
    /// </summary>
    bool ignore = false;

    public void Awake()
    {
        image = GetComponent<Image>();

        if (sprite != null)
        {
            // Click lookups read pixels from texture, so an assigned sprite is converted into that
            // texture here; otherwise the inspector texture is used as is.
            texture = SpriteExtensions.ConvertToTexture2D(sprite);
            image.sprite = sprite;
        }

        R.onValueChanged.AddListener(OnChange);
        G.onValueChanged.AddListener(OnChange);
        B.onValueChanged.AddListener(OnChange);
    }

    void OnChange(float value)
    {
        if (!ignore)
        {
            Color tempColor = new Color(R.value, G.value, B.value);
            // Stopping the running fade keeps two coroutines from writing the swatch and sliders
            // at the same time.
            StopAllCoroutines();
            StartCoroutine(ToColor(tempColor));

            color = tempColor;

            if(OnChangeColor != null)
                OnChangeColor(this);
        }
    }

    IEnumerator WaitToStopAxis()
    {
        while (Mathf.Abs(Input.GetAxis(MyInputScript.InputMap.InputMapping[(int)MyInputScript.ACTION.X_AXIS])) > 0)
        {
            yield return new WaitForEndOfFrame();
        }
        if(OnChangeColor != null)
            OnChangeColor(this);
    }

    IEnumerator ToColor(Color nextColor, bool ignoreRGB = false)
    {
        float time = 0;

        Color initial = MySelectedColor.color;

        while (time < 1)
        {
            // At 5 per second the fade ends after about 0.2 s, for example five 40 ms frames reach
            // time 1. Time.deltaTime is zero while timeScale is zero, so the fade stalls then.
            time += 5 * Time.deltaTime;

            time = Mathf.Clamp(time, 0, 1);

            MySelectedColor.color = Color.Lerp(initial, nextColor, time);
            ignore = true;
            if (!ignoreRGB)
            {
                R.value = MySelectedColor.color.r;
                G.value = MySelectedColor.color.g;
                B.value = MySelectedColor.color.b;
            }
            ignore = false;
            yield return new WaitForEndOfFrame();
        }
    }

    Rect GetRectInWorldSpace(RectTransform rect)
    {
        Vector3[] coord = new Vector3[4];
        rect.GetWorldCorners(coord);

        Vector3 topLeft = coord[1];
        Vector3 bottomRight = coord[3];

        // Builds a rect anchored at the top-left corner with a negative height, so it spans
        // downward. For example, corner heights of 300 and 100 give y 300 and height -200.
        return new Rect(new Vector2(topLeft.x, topLeft.y), new Vector2(bottomRight.x - topLeft.x, -Mathf.Abs(bottomRight.y - topLeft.y)));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Rect rect = GetRectInWorldSpace(this.image.rectTransform);

        Vector3 point = eventData.pressEventCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));

        // Passing true lets Contains accept the negative height.
        if (rect.Contains(point, true))
        {
            float x = (point.x - rect.x) / rect.width;
            // The height is negative, so a click 50 below the top of a 200-high rect gives -50 /
            // -200 = 0.25 and y = 0.75, measured from the texture's bottom row.
            float y = 1 - (point.y - rect.y) / rect.height;

            Color pixelColor = texture.GetPixel((int)(x * texture.width), (int)(y * texture.height));
            // Only fully opaque pixels are taken, so clicks on transparent parts of the palette
            // are ignored.
            if (pixelColor.a == 1)
            {
                SetColor(pixelColor);
            }
        }
    }

    public void SetColor(Color tempColor)
    {
        this.color = tempColor;
        StartCoroutine(ToColor(tempColor));

        if(OnChangeColor != null)
            OnChangeColor(this);
    }
}
