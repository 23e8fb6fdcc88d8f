/*
 * Pairs a Button with its label Text and three localization keys; each Action writes the localized
 * string for its key into the label, and Enabled requires the button component enabled and its
 * GameObject active.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class ButtonInfo
{
    public Text ButtonText;
    public Button Button;

    public string LocalizationIdAction1;
    public string LocalizationIdAction2;
    public string LocalizationIdAction3;

    public bool Enabled()
    {
        return Button != null && Button.enabled && Button.gameObject.active;
    }

    public void Action1 (LocalizationMgr mgr)
    {
        ButtonText.text = mgr.GetLocalizatedKey(LocalizationIdAction1);
    }

    public void Action2(LocalizationMgr mgr)
    {
        ButtonText.text = mgr.GetLocalizatedKey(LocalizationIdAction2);
    }

    public void Action3(LocalizationMgr mgr)
    {
        ButtonText.text = mgr.GetLocalizatedKey(LocalizationIdAction3);
    }


}
