/*
 * Fills a UI Text with the localized string for Id, wrapped in PreCharacters and PostCharacters.
 * It does this on Start and again on every language change, and can resize the text's height to
 * fit.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizationStringId : MonoBehaviour
{   
    public bool SetInFit = false;
    public string PreCharacters;
    public string PostCharacters;
    public string Id = string.Empty;
    public LocalizationMgr mgr;
    public Text text;

    void Start ()
    {
        mgr = FindObjectOfType<LocalizationMgr>();

        if (text == null)
        {
            text = GetComponent<Text>();
        }
        mgr.OnLanguageChange += Mgr_OnLanguageChange;
        text.text = PreCharacters + mgr.GetLocalizatedKey(Id) + PostCharacters;

        // Keeps the current width and sets the height to the preferred height of the new text at
        // that width.
        if(SetInFit)
        {
            TextGenerator textGen = new TextGenerator();
            TextGenerationSettings generationSettings = text.GetGenerationSettings(text.rectTransform.rect.size);

            RectTransform textRectTransform = text.GetComponent<RectTransform>();
            float prefferedSizeY = textGen.GetPreferredHeight(text.text, generationSettings);

            textRectTransform.sizeDelta = new Vector2(textRectTransform.sizeDelta.x, prefferedSizeY);
        }
    }

    private void OnDestroy()
    {
        if (mgr != null)
        {
            mgr.OnLanguageChange -= Mgr_OnLanguageChange;
        }
    }

    private void Mgr_OnLanguageChange(LocalizationMgr mgr)
    {
        // Unity's overloaded == reports a destroyed component as null, so the handler then
        // detaches itself from mgr.
        if (this == null)
        {
            mgr.OnLanguageChange -= Mgr_OnLanguageChange;
        }
        text.text = PreCharacters + mgr.GetLocalizatedKey(Id) + PostCharacters;
    }
}
