/*
 * A control drill in which the user must also spend every shop power-up within a turn. Awake
 * snapshots the shop items, and each reset restores the inventory from that snapshot. After a
 * correct colour the ball is passed high to a random teammate and the passer is disabled once it
 * lets go. OnOK turns a success into a fail while any shop item remains, and FailConditions then
 * reports the unused power-up first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpeedControlGame : ControlGame
{

	public PowerUpUIMgr PowerUps;
	public UserInventory inventory ;

	private bool powerUpNotUsed; 

	List<ShopItem> CopyOfItems = new List<ShopItem>();

	bool firstTime = true;

	protected override void Awake()
	{
		enableBall = true;
		base.Awake ();

		// Each item is copied into a new ShopItem so that changes to the live shop during play
		// leave the snapshot intact.
		foreach (ShopItem item in inventory.InventoryData.shop.ShopItems) 
		{
			CopyOfItems.Add( new ShopItem( item.Name,
				                           item.Type,
				                           item.Prize,
				                           item.Description,
				                           item.Source,
				                           item.Number,
				                           item.Unique)
			);
		}
	}

	public override void StartIteraction ()
	{
		TheTeam.UserCanChangeOfPlayer = true;
		base.StartIteraction ();
	}

	protected override void Start ()
	{
		base.Start ();
		// Switching players stays locked until StartIteraction opens it, and OnFail locks it
		// again.
		TheTeam.UserCanChangeOfPlayer = false;
	}

	void ResetInventory()
	{
		inventory.InventoryData.shop.ShopItems.Clear ();

		foreach (ShopItem item in CopyOfItems) 
		{
			inventory.InventoryData.shop.ShopItems.Add( new ShopItem( item.Name,
				                                                      item.Type,
				                                                      item.Prize,
				                                                      item.Description,
				                                                      item.Source,
				                                                      item.Number,
				                                                      item.Unique) );
		}

		if (PowerUps == null)
			PowerUps = FindObjectOfType<PowerUpUIMgr> ();
		
		PowerUps.save = false;
		PowerUps.inventory = inventory;
		// The flag passed is false only on the first reset, since ResetGame clears firstTime
		// afterwards.
		PowerUps.ResetMgr(!firstTime);
		
	}

	protected override void OnPreCorrectColor(BasePlayer player, SpawnItem spawn)
	{
	}

	protected override void OnPostCorrectColor(BasePlayer player, SpawnItem spawn)
	{

		BasePlayer target = TheTeam.Players.Count > 0 ? TheTeam.Players [Random.Range(0, TheTeam.Players.Count - 1 )] : null;

		if (target != null)
		{
			PlayOkSound();
			player.PassTo (target, target.transform.position, PassToTarget.PASS_TYPE.HIGH, false);
			cameraMgr.anotherTarget = Ball.transform;
		}

		if (player != null)
		{
			StartCoroutine( KillPlayer( player ) );
		}

	}

	protected override string FailConditions (string ins, ref Dictionary<string, string> dict)
	{
		//No ha pasado el balón por arte de magia a un jugador en el tiempo resento 
		if (powerUpNotUsed)
			ins = localization.GetLocalizatedKey ("SpeedControlGameFailByNotUsedPowerUp");
		// No pudo controlar el balón y se pasó el tiempo como idiota
		else if (currentgameTime >= InTime)
			ins = localization.GetLocalizatedKey ("ControlGameFailByTime");
		else
			ins = localization.GetLocalizatedKey ("ControlGameFailByColor");

		dict.Add("[[tries]]", numtries.ToString() );

		return ins;
	}

	public override void OnOK()
	{
		UIController.Show (false);

		//Aqui se puede chequear que se ha usado el Power Up y la habilidad de pase mágico
		//Si no, fail :) 

		if (inventory.InventoryData.shop.ShopItems.Count == 0) 
		{
			// An empty shop list means every power-up was used, the only case counted as success.
			powerUpNotUsed = false;
			base.OnOK ();
		} 
		else 
		{
			powerUpNotUsed = true;
			OnFail ();
		}

	}

	public override void OnFail()
	{

		UIController.Show (false);

		TheTeam.UserCanChangeOfPlayer = false;
		base.OnFail ();
	}

	IEnumerator KillPlayer( BasePlayer player )
	{
		// Polls at each end of frame until the ball has left this player, then stops the player
		// and disables it.
		while( Ball.Owner == player )
			yield return new WaitForEndOfFrame();

		HumanFieldPlayer hp = player as HumanFieldPlayer;

		hp.SetControl (HumanPlayer.CONTROL_TYPE.IA);
		player.Body.velocity = Vector3.zero;
		player.Animator.SetFloat("Speed", 0);
		player.SetTargetWhereYouLookAt ();
		player.enabled = false;
	}

	protected override void OverrideableUpdate()
	{

	}

	protected override void ResetGame ()
	{
		// Stops any pending KillPlayer so it cannot disable a player after the turn restarts.
		StopAllCoroutines ();
		powerUpNotUsed = false;

		ResetInventory ();
		base.ResetGame ();
		// The ball is placed at the player and handed to it only after the base reset has run.
		Ball.transform.position = player.transform.position;
		Ball.SetOwner( player );
		firstTime = false;
		cameraMgr.SetAtTarget ();
	}

}
