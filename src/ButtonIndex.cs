/*
 * Sets up one level-select button when it wakes. It fills in a default click clip and mixer group,
 * writes the button's label, and uses StoryModeData to decide whether the level is blocked. It
 * then swaps the child renderers' materials to the blocked or unblocked set from the scene's
 * ButtonsMaterial. Unblocked buttons also get a stars object, and only the button for the last
 * unblocked level plays its indicator animation. Start runs after Awake, so SetImage can rely on
 * IsBlocked when it builds a private icon material, which this component later destroys. PlaySound
 * hides the indicator and plays the clip.
 */
using UnityEngine;
using UnityEngine.Audio;

[RequireComponent(typeof(AudioSource))]
public class ButtonIndex : MonoBehaviour
{
    public AudioClip clipSound;
    public AudioMixerGroup group;
    public AudioSource source;
    public TextMesh LevelTExt;
    public GameObject StarsPrefab;

    public bool IsBlocked;
    public int Index;
    public Animator Indicator;

    Material mat;

    public void Awake()
    {
        // The scene's ButtonsMaterial supplies the blocked and unblocked material pairs used
        // further down.
        ButtonsMaterial butM = FindObjectOfType<ButtonsMaterial>();

        if(clipSound == null)
        {
            this.clipSound = Resources.Load<AudioClip>("Sounds/Pato/UI/Drok1");
        }

        if(group == null)
        {
            AudioMixer mixer = Resources.Load<AudioMixer>("Sounds/Effects");

            // Sound is routed through the first group matching "FX" in the Effects mixer loaded
            // from Resources.
            this.group = mixer.FindMatchingGroups("FX")[0];
        }
        source = GetComponent<AudioSource>();

        if(source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
        }

        source.playOnAwake = false;
        source.clip = clipSound;
        source.outputAudioMixerGroup = group;


        LevelTExt = GetComponentInChildren<TextMesh>();

        if(LevelTExt != null)
        {
            // Labels are one-based: Index 0 shows "1".
            LevelTExt.text = (Index + 1).ToString();
        }

        Renderer[] rends = this.GetComponentsInChildren<Renderer>();

        // Example: with LastUnblockedLevel 3, indices 0 to 3 are playable and index 4 onward is
        // blocked.
        IsBlocked = (Index > StoryModeData.Singleton.LastUnblockedLevel);

        foreach (Renderer rend in rends)
        {
            // Materials are matched by child object name, and children with any other name keep
            // their materials; "Button" and "Number" share one pair.
            if (rend.name == "Button" || rend.name == "Number")
            {
                rend.material = IsBlocked ? butM.BlockedMaterialButton : butM.UnBlockedMaterialButton;
            }
            else if(rend.name=="Icon")
            {
                rend.material = IsBlocked ? butM.BlockedMaterialIcon : butM.UnBlockedMaterialIcon;
            }
            else if (rend.name == "Superior")
            {
                rend.material = IsBlocked ? butM.BlockedMaterialSuperior : butM.UnBlockedMaterialSuperior;
            }
        }


        if(!IsBlocked)
        {
            GameObject obj = Instantiate<GameObject>(StarsPrefab);

            // Assigning transform.parent keeps the world transform, which rescales localScale
            // against the parent. The prefab's own local scale is saved here and restored after
            // parenting.
            Vector3 scale = obj.transform.localScale;

            obj.transform.parent = transform;
            // The stars sit 4 units above the button in its local space.
            obj.transform.localPosition = 4 * Vector3.up;
            obj.transform.localRotation = Quaternion.identity;


            obj.transform.localScale = scale;

            StarsMgr manager = obj.GetComponent<StarsMgr>();

            if(manager!=null)
            {
                manager.SetInLevel(Index);
            }
        }

        // Only the button whose Index equals LastUnblockedLevel plays the indicator; every other
        // button that has one switches it off.
        if (this.Indicator != null && !IsBlocked && StoryModeData.Singleton.LastUnblockedLevel == Index)
        {
            this.Indicator.Play(0);
        }
        else if (this.Indicator != null)
        {
            Indicator.gameObject.SetActive(false);
        }


    }

    public void PlaySound()
    {
        if(this.Indicator != null)
        {
            // Setting "Hide" on the animator makes the indicator go away as the sound plays.
            this.Indicator.SetBool("Hide", true);
        }

        source.PlayOneShot(this.clipSound);
    }
    private void Start()
    {
        this.SetImage(Index);
    }

    private void OnDestroy()
    {
        // SetImage creates this material for this component alone, so it is destroyed along with
        // it.
        if(mat!=null)
        {
            Destroy(mat);
        }
    }

    void SetImage(int index)
    {
        NewLevelWin win = FindObjectOfType<NewLevelWin>();

        Texture2D texture = win.GetImageForLevel(index,IsBlocked);

        // Expects a direct child named "Icon" that carries a Renderer.
        Transform iconTransform = transform.Find("Icon");

        Renderer renderer = iconTransform.GetComponent<Renderer>();

        // A material from an earlier call is destroyed before it is replaced, so each button holds
        // at most one.
        if (mat != null)
        {
            Destroy(mat);
        }


        mat = Instantiate<Material>(renderer.material);

        // Blocked icons get the solid-color multiply shader and unlocked ones an unlit transparent
        // shader, both drawing the texture from NewLevelWin.
        mat.shader = Shader.Find(IsBlocked ? "Dorvaria/Multiply by Solid Color" : "Unlit/Transparent");
        mat.mainTexture = texture;

        renderer.material = mat;

    }
}
