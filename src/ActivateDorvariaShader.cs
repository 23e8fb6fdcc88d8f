/*
 * Switches lightmaps and materials between two shader setups, chosen by the active graphics tier.
 * On Tier1, UpdateLightMaps caches the baked lightmaps in data and clears them; on other tiers it
 * restores a cached set if one exists. UpdateShaders reapplies that, then walks each root object
 * of each loaded scene and swaps shaders through UpdateShader. It runs on the first Update, after
 * which the component disables itself. It runs again whenever a CHANGE_SHADER_VALUE message
 * arrives through the SceneMailer base.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class ActivateDorvariaShader : SceneMailer
{
    /// <summary>
    /// Lightmaps captured the first time Tier1 is seen; null until then, so higher tiers have
    /// nothing to restore before a Tier1 pass has run.
    /// </summary>
    LightmapData[] data;
    bool FirstUpdate = true;

    protected override void Start()
    {
        base.Start();
        UpdateLightMaps();
    }

    private void UpdateLightMaps()
    {
        if (Graphics.activeTier == GraphicsTier.Tier1)
        {
            // Only the first capture is stored, so a later Tier1 pass cannot replace the cache
            // with the already cleared lightmaps.
            if (data == null)
            {
                data = LightmapSettings.lightmaps;
            }
            LightmapSettings.lightmaps = null;
        }
        else if (data != null)
        {
            LightmapSettings.lightmaps = data;
        }
    }

    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS(mail, type);
        switch (type)
        {
            case ENUMSMS_TYPE.CHANGE_SHADER_VALUE:
                UpdateShaders();
                break;

            default:
                break;
        }
    }

    private void UpdateShaders()
    {
        UpdateLightMaps();

        for (int s = 0; s < SceneManager.sceneCount; s++)
        {
            Scene CurrentScene = SceneManager.GetSceneAt(s);
            GameObject[] RootObjects = CurrentScene.GetRootGameObjects();

            foreach (GameObject obj in RootObjects)
            {
                UpdateShader(obj.transform);
            }

        }
    }

    /// <summary>
    /// Edits sharedMaterials, so every object using a matched material changes, not only this
    /// hierarchy; returns without changes when no GameSetup is in the scene.
    /// </summary>
    public static void UpdateShader(Transform Object)
    {
        string Tier1Shader = string.Empty;
        string Tier3Shader = string.Empty;

        GameSetup setup = FindObjectOfType<GameSetup>();
        if (setup == null)
        {
            return;
        }
        // Tier1Shader is the name searched for and Tier3Shader its replacement; the pair is
        // reversed off Tier1, so a later call after a tier change swaps materials back.
        if (Graphics.activeTier == GraphicsTier.Tier1)
        {
            Tier1Shader = "Toon/Lit Outline";
            Tier3Shader = "Dorvaria/CartoonShaderWithoutShadows";   
        }
        else
        {
            Tier1Shader = "Dorvaria/CartoonShaderWithoutShadows";
            Tier3Shader = "Toon/Lit Outline";     
        }

        Renderer[] Rs = Object.GetComponentsInChildren<Renderer>();
        foreach (Renderer r in Rs)
        {
            foreach (Material m in r.sharedMaterials)
            {
                if (m != null && m.shader.name == Tier1Shader)
                {
                    m.shader = Shader.Find(Tier3Shader);
                }
            }
        }
    }

    private void Update()
    {
        if (FirstUpdate)
        {
            UpdateShaders();
            FirstUpdate = false;
            this.enabled = false;
        }
    }
}
