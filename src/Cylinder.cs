/*
 * Switches a scene section's look and sound on and off in response to mail messages. Awake finds
 * the shared SkyChanger and FogMgr and mutes the listed audio sources. Start collects child
 * billboards and calls Exit, so each instance begins hidden and silent. isMain, set through
 * OnEnterInAction and OnExitOfAction, decides whether a WORM_TUBE_EXIT_BEGIN message makes this
 * instance Enter or Exit. Enter and Exit both stop running coroutines before starting a new Fade,
 * so only one fade drives the volumes at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Cylinder : SceneMailer {

    public Color fogColor = Color.white;
    public float fogDensity = -0.1f;
    public FogMode fogMode = FogMode.ExponentialSquared;
    public float fogEndDistance = 10.0f;
    public float fogStartDistance = 1.0f;
    public bool CheckForUpdates;

	public string Audio;
    public bool fogEnable;
    public Texture2D Sky;
	public string NextCylinder;
	public string PrevCylinder;
	public bool NextLimit;
	public bool PrevLimit;
    public AudioClip clip;

    public Vector3 SunEuler;
    public Transform LightNode;
    public List<AudioSource> audios = new List<AudioSource>();
    public List<GameObject> NodesToDeactiveOnNotMain = new List<GameObject>();
    		
	public void Awake() {
		sky = GameObject.FindObjectOfType<SkyChanger> ();
		fogMgr = GameObject.FindObjectOfType<FogMgr> ();
		foreach (AudioSource a in this.audios) {
			a.volume = 0;
		}
	}

	/// <summary>
	/// Records each source's starting volume, then lerps all of them toward the target over about
	/// one second of fixed steps. With a fixedDeltaTime of 0.02 that is 50 steps. Sources that
	/// reach zero are stopped, and when fading up, sources that are not playing are started first.
	/// </summary>
	IEnumerator Fade(List<AudioSource> sources, float volume) {
		float time = 0;
		List<float> volumes = new List<float> ();



		for (int i = 0; i < sources.Count; i++) {
			AudioSource a = sources [i];
			if (volume > 0) {
				if (!a.isPlaying) {
					a.Play ();
				}
			}
			volumes.Add (a.volume);
		}
		while (time < 1) {
			
			time += Time.fixedDeltaTime;
			time = Mathf.Clamp (time, 0, 1);

			for (int i = 0; i < sources.Count; i++) {
				AudioSource a = sources [i];
				if (a != null) {
					a.volume = Mathf.Lerp (volumes [i], volume, time);
					if (a.volume == 0) {
						if (a.isPlaying) {
							a.Stop ();
						}
					}
				}
			}
			yield return new WaitForFixedUpdate ();
		}
		yield break;
	}
    public FogMgr fogMgr;
    public BillBoard[] billboards;
	/// <summary>
	/// Billboards must be gathered before Exit runs, because EnableBillBoards walks that array.
	/// </summary>
	protected override void Start () {
		base.Start ();
		this.billboards = GetComponentsInChildren<BillBoard>();
		this.EnableBillBoards(false);
        this.Exit();
	}
    public SkyChanger sky;

    public bool isMain = false;
    public override void OnReceiveEnuSMS(MessageBox mail, ENUMSMS_TYPE type)
    {
        base.OnReceiveEnuSMS (mail, type);
        switch (type) {
            case ENUMSMS_TYPE.WORM_TUBE_ENTER_FINISH:
            {
                Exit ();

                break;
            }
            case ENUMSMS_TYPE.WORM_TUBE_EXIT_BEGIN:
            {

                // Only the instance flagged by OnEnterInAction takes over the sky, fog and audio;
                // all others hide.
                if (isMain) {
                    Enter();
                }else {
                    Exit();
                }
                break;
            }
        }
    }

    private void EnableBillBoards(bool yes) {
		for (int i = 0; i < this.billboards.Length; i++) {
			this.billboards [i].enabled = yes;
		}
	}

    private void EnableNodes(bool yes) {
        for (int i = 0; i < NodesToDeactiveOnNotMain.Count; i++) {
            this.NodesToDeactiveOnNotMain[i].SetActive(yes);
        } 
    }

    public void OnExitOfAction() {
        this.isMain = false;
    }

    public void Exit() {
        this.EnableBillBoards(false);
        this.EnableNodes(false);
        this.StopAllCoroutines();
        this.StartCoroutine(this.Fade(this.audios, 0));
    }

    public void Enter() {
		// The sky reference comes from Awake and is used without a null check, unlike fogMgr
		// below.
		AssetBundleLoaderMgr.PlayAudio (this.clip, this.Audio, null);
        this.EnableBillBoards(true);
        this.EnableNodes(true);
        this.StopAllCoroutines();
		this.sky.NextSky (this.Sky);

		if (fogMgr != null) {
			fogMgr.fogColor = this.fogColor;
			fogMgr.fogEnable = this.fogEnable;
			fogMgr.fogDensity = this.fogDensity;
			fogMgr.initialDist = this.fogStartDistance;
			fogMgr.finalDist = this.fogEndDistance;

			fogMgr.DoChange ();
		}


        // Idle sources restart from silence, while playing ones fade from their current volume.
        // For example, a source at 0.4 partway through a fade-out rises from 0.4 to 1.
        foreach (AudioSource a in this.audios) {
            if (!a.isPlaying) {
                a.volume = 0;
                a.Play();
            }
        }

        this.StartCoroutine(this.Fade(this.audios, 1));
    }

    public void OnEnterInAction() {
        this.isMain = true;
    }




}
