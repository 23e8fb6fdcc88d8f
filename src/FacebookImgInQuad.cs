/*
 * Shows the logged-in user's profile texture on a renderer and drives the animator's "Activated"
 * flag from login and internet reachability. Start applies the texture if it is already loaded and
 * reachable, then subscribes to the connection manager's lost and recovered events. Those events
 * flip the shared activate flag, which OnDestroy stops by unsubscribing. While logged in, Update
 * applies any new texture and pushes the flag to the animator every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class FacebookImgInQuad : MonoBehaviour
{
	public Renderer render;
	public OnRecoverInternetConnectionMgr Connection;
	public Animator animator;
	private FacebookAPI api;
	private bool activate = false;

	// Use this for initialization
	void Start ()
	{
		animator = this.GetComponent<Animator>();
		api = FindObjectOfType<FacebookAPI>();
		if (api.data.user.texture != null && Application.internetReachability != NetworkReachability.NotReachable)
		{
			activate = true;
			render.material.mainTexture = api.data.user.texture;
		}
		else
		{
			activate = false;
		}
		Connection = FindObjectOfType<OnRecoverInternetConnectionMgr>();
		Connection.OnLostConnection += Connection_OnLostConnection;
		Connection.OnRecoverConnection += Connection_OnRecoverConnection;
	}

	private void Activate()
	{
	}

	private void Disactivate()
	{
		animator.SetBool("Activated",false);
	}

	private void OnDestroy()
	{
		if (Connection != null)
		{
			Connection.OnLostConnection -= Connection_OnLostConnection;
			Connection.OnRecoverConnection -= Connection_OnRecoverConnection;
		}
	}

	private void Connection_OnRecoverConnection(OnRecoverInternetConnectionMgr onRecover)
	{
		if (api.logged)
		{
			activate = true;
		}
	}

	private void Connection_OnLostConnection(OnRecoverInternetConnectionMgr onRecover)
	{
		activate = false;
	}

	// Update is called once per frame
	void Update ()
	{
		if (api.logged)
		{
			// Comparing with the material's current texture makes the swap, and the reachability
			// recheck, happen once per new texture.
			if (api.data.user.texture != null && render.material.mainTexture != api.data.user.texture)
			{
				render.material.mainTexture = api.data.user.texture;
				activate = Application.internetReachability != NetworkReachability.NotReachable;
			}
			animator.SetBool("Activated",activate);
		}
	}
}
