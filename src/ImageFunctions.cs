using UnityEngine;
using Size = System.Drawing.Size;

public class ImageFunctions
{
    private Texture2D img;

    /// <summary>
    /// Source image; must be set before any size or pad call.
    /// </summary>
    public void setImage(Texture2D imgIn)
    {
        img = imgIn;
    }

    public Size getBMPSize()
    {
        return new Size(img.width, img.height);
    }

    /// <summary>
    /// padded must already be wider than the source by pw. The source is centred horizontally, with
    /// black bars filling the sides.
    /// </summary>
    public void padWidth(Texture2D padded)
    {

        int pw;

        int i, j;

        // Get new width so it is divisible by 16
        pw = 16 - (img.width % 16); // pw = pad width

        // Copy over old image to new image
        for (i = 0; i < img.width; i++)
        {
            for (j = 0; j < img.height; j++)
            {
                padded.SetPixel(pw / 2 + i, j, img.GetPixel(i, j));
            }
        }

        // Write remaining black pixels
        for (i = 0; i < padded.height; i++)
        {
            for (j = 0; j < pw / 2; j++)
            {
                padded.SetPixel(j, i, Color.black);
            }

            for (j = pw / 2 + img.width; j < padded.width; j++)
            {
                padded.SetPixel(j, i, Color.black);
            }
        }
    }

    /// <summary>
    /// Same as padWidth but vertical; padded must be taller than the source by ph.
    /// </summary>
    public void padHeight(Texture2D padded)
    {

        int ph;

        int i, j;

        // Get new height so it is divisible by 16
        ph = 16 - (img.height % 16); // ph = pad height

        // Copy over old image to new image
        for (i = 0; i < img.width; i++)
        {
            for (j = 0; j < img.height; j++)
            {
                padded.SetPixel(i, ph / 2 + j, img.GetPixel(i, j));
            }
        }

        // Write remaining black pixels
        for (i = 0; i < padded.width; i++)
        {
            for (j = 0; j < ph / 2; j++)
            {
                padded.SetPixel(i, j, Color.black);
            }

            for (j = ph / 2 + img.height; j < padded.height; j++)
            {
                padded.SetPixel(i, j, Color.black);
            }
        }
    }
}
