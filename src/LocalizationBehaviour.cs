/*
 * Base for components that react to language changes: Awake subscribes to the scene's
 * LocalizationMgr, Start asks it to load the language stored in GameSetup, and OnDestroy
 * unsubscribes.
 */
using UnityEngine;

public class LocalizationBehaviour : MonoBehaviour {

    protected LocalizationMgr LocalizationMgr;

	protected virtual void Awake () {
        LocalizationMgr = FindObjectOfType<LocalizationMgr>();
        if (LocalizationMgr != null)
        {
            LocalizationMgr.OnLanguageChange += LocalizationBehaviour_OnLanguageChange;
        }
	}

    protected virtual void Start()
    {
        GameSetup setup = FindObjectOfType<GameSetup>();
        LocalizationMgr.SetLanguage(setup.data.language);
    }

    protected virtual void OnDestroy()
    {
        if (LocalizationMgr != null)
        {
            LocalizationMgr.OnLanguageChange -= LocalizationBehaviour_OnLanguageChange;
        }
    }

    /// <summary>
    /// Empty hook that subclasses override to refresh their content after each reload.
    /// </summary>
    protected virtual void LocalizationBehaviour_OnLanguageChange(LocalizationMgr LocalizationMgr)
    {
        
    }
}
