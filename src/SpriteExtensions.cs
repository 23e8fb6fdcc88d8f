/*
 * Returns a texture holding only the sprite's pixels. That is the sprite's own texture when the
 * widths match, otherwise a new texture copied from textureRect.
 */
using UnityEngine;

public static class SpriteExtensions
{
    public static Texture2D ConvertToTexture2D(this Sprite sprite)
    {
        try
        {
            // Only the width is compared, so a sprite that spans the full width but only part of
            // the height returns the whole texture.
            if (sprite.rect.width != sprite.texture.width)
            {

                Texture2D newText = new Texture2D((int)sprite.rect.width,
                             (int)sprite.rect.height);
                Color[] newColors = newText.GetPixels();
                // Ceil rounds fractional coordinates up, so an x of 10.2 reads from 11.
                Color[] curColors = sprite.texture.GetPixels(
                                            (int)Mathf.Ceil(sprite.textureRect.x),
                                            (int)Mathf.Ceil(sprite.textureRect.y),
                                            (int)Mathf.Ceil(sprite.textureRect.width),
                                            (int)Mathf.Ceil(sprite.textureRect.height));
                newText.SetPixels(curColors);
                newText.Apply();

                return newText;
            }
            else
                return sprite.texture;
        }
        catch
        {
            // Any exception, such as GetPixels on a texture that is not readable, falls back to
            // the full texture.
            return sprite.texture;
        }
    }
}
