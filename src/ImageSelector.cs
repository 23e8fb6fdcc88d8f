/*
 * Sprite selector that shows the chosen sprite through img.overrideSprite, both at start and after
 * each left or right step.
 */
using UnityEngine;
using UnityEngine.UI;
public class ImageSelector : BaseSelector<Sprite > {
    public Image img;
    protected override void InitContent(Sprite content)
    {
        base.InitContent(content);
        img.overrideSprite = content;
    }
    protected override void SetContent(Sprite content)
    {
        base.SetContent(content);
        img.overrideSprite = content;
    }

}
