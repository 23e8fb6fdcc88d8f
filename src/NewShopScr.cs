/*
 * Runs the shop screen. Start gathers every ShopElement child, hooks its highlight event and shows
 * the first one. Each highlight makes that element the selection and refreshes the name,
 * description, price, icon and owned count. Unique items are bought through Purchaser callbacks
 * and others are paid from VirtualMoney at once. Every visible change is a fade-out, swap, fade-in
 * coroutine, with one ManagedCoroutine handle per target so a new change stops the old one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using static MyInputScript;
using System.Linq;

public class NewShopScr : UIScreen {

	public Image gadir;

	private Purchaser purchaser;

	public Text ItemName,ItemDescription,ItemPrize, ItemPrize2, ItemAvaible;
	public Image ItemPhoto;

	public Text Quantity;

	private ShopElement SelectedShopElement;
	public List<ShopElement> buttons;

	public List<Button> NonUniqueButtons = new List<Button> ();
	
	public Transform Selection;
	public float SelectionSpeed = 10;
	private LocalizationMgr localization;
	
	/// <summary>
	/// Lets the highlight callback, which gets only the OnHighLighted component, find its element.
	/// It is filled once in Start, and a duplicate key makes Add throw.
	/// </summary>
	public Dictionary<OnHighLighted,ShopElement> ButtonsShopInfo = new Dictionary<OnHighLighted, ShopElement>();

	public Button BuyButton;


	/// <summary>
	/// Each setter stops its label's running fade before starting a new one, so quick selection
	/// changes never leave two fades on one color.
	/// </summary>
	ManagedCoroutine SetItemAvaibleCoroutine;
	ManagedCoroutine SetItemPrizeCoroutine;
	ManagedCoroutine SetItemQuantityCoroutine;
	ManagedCoroutine SetItemDescriptionCoroutine;
	ManagedCoroutine SetItemNameCoroutine;

	ManagedCoroutine SelectionManaged;
	ManagedCoroutine SetIconCoroutine;
	ManagedCoroutine SetIconManaged;

	protected override void Start ()
	{
		base.Start();

		purchaser = FindObjectOfType<Purchaser>();

		localization = FindObjectOfType<LocalizationMgr>();


		// Collected only here, so elements created later get no handlers and no map entry.
		buttons = new List<ShopElement>(GetComponentsInChildren<ShopElement> ());

		foreach ( ShopElement button in buttons)
		{
			button.onHightLighted.OnHighLightedEvt += OnButtonHightLightedCallback;
			button.onHightLighted.OnPressedEvt += OnButtonPressedCallback;
			ButtonsShopInfo.Add(button.onHightLighted,button);
		}

		// Fills the panel on open; with no ShopElement children buttons[0] throws.
		OnButtonHightLightedCallback (buttons[0].onHightLighted,buttons[0].gameObject);
	}

	/// <summary>
	/// Units for the next virtual buy. It is kept in 1..99 by the More/Less handlers and reset to 1
	/// when a different element is highlighted.
	/// </summary>
	private int quantity = 1;
	public void OnPressMore()
	{
		if (quantity < 99) {
			quantity++;
			SetItemQuantity (quantity.ToString ());
			// Shows the total, e.g. quantity 3 of an item priced 50 shows "150X".
			SetItemPrize ((quantity * SelectedShopElement.item.Prize).ToString ()+"X", ItemPrize);
		}
	}

	public void OnPressLess()
	{
		if (quantity > 1) {
			quantity--;
			SetItemQuantity (quantity.ToString ());
			SetItemPrize ((quantity * SelectedShopElement.item.Prize).ToString ()+"X", ItemPrize);
		}
	}

	private void OnButtonPressedCallback( OnHighLighted mgr, GameObject button)
	{
	}

	public void OnPressBuy ()
	{
		// Nothing happens until an element has been highlighted.
		if (SelectedShopElement != null) {
			if (SelectedShopElement.item.Unique) {
				RealBuy ();
			} else {
				VirtualBuy ();
			}
		}
	}


	public void OnPurchaseFail()
	{
		// Unhooks both callbacks so later Purchaser results are not routed here.
		purchaser.OnPurchase = null;
		purchaser.OnPurchaFail = null;
	}

	public void OnPurchaseOk(string productId, object userObj)
	{
		purchaser.OnPurchase = null;
		purchaser.OnPurchaFail = null;
		purchaser.PurchasedUserObj = null;

		InventoryData data = UserInventory.Singleton.InventoryData;

		// This local hides the field, so a real-money buy always counts one bundle whatever the
		// quantity label shows.
		int quantity = 1;

		Singletons.LogEvent ("Market", "Bought:"+quantity+" "+productId, "Price:"+purchaser.GetProduct(productId).metadata.localizedPriceString, (long)quantity);

		if (data.shop == null) {
			data.shop = new Shop();
		}
		// Number is multiplied by the count, e.g. an item with Number 5 bought once adds 5.
		ShopItem itemAdded = new ShopItem(SelectedShopElement.item.Name,SelectedShopElement.item.Type,SelectedShopElement.item.Prize,SelectedShopElement.item.Description,SelectedShopElement.item.Source, SelectedShopElement.item.Number * quantity, SelectedShopElement.item.Unique );
		itemAdded = data.shop.AddItem (itemAdded);

		UserInventory.Singleton.Save ();

		// The owned count is read back from the inventory rather than from the value AddItem
		// returned.
		ShopItem itemSameAdded = UserInventory.Singleton.InventoryData.shop.HasSomeOne (SelectedShopElement.item);
		if( itemSameAdded != null )
		{
			SetItemAvaible( itemSameAdded.Number.ToString());
		}
		else
		{
			SetItemAvaible( "0" );
		}

		UpdateData(SelectedShopElement.GetComponent<Button>(),SelectedShopElement);
	}


	private void RealBuy()
	{
		purchaser.OnPurchase = OnPurchaseOk;
		purchaser.OnPurchaFail = OnPurchaseFail;
		// The store product is looked up by the item's Name; the result comes later through
		// OnPurchaseOk or OnPurchaseFail.
		purchaser.BuyItem(SelectedShopElement.item.Name);
	}

	private void VirtualBuy()
	{
		InventoryData data = UserInventory.Singleton.InventoryData;

		int quantityBought = quantity;
		
		// Cost is Prize times quantity, e.g. 3 units at 40 need at least 120, and an exact balance
		// is enough.
		if (data.VirtualMoney >= SelectedShopElement.item.Prize*quantityBought) {
			
			Singletons.LogEvent ("Market", "Bought:"+quantityBought+" "+SelectedShopElement.item.Name, "Price:"+SelectedShopElement.item.Prize*quantityBought, 1L);

			data.VirtualMoney -= SelectedShopElement.item.Prize*quantityBought;
			if (data.shop == null) {
				data.shop = new Shop();
			}
			ShopItem itemAdded = new ShopItem(SelectedShopElement.item.Name,SelectedShopElement.item.Type,SelectedShopElement.item.Prize,SelectedShopElement.item.Description,SelectedShopElement.item.Source, SelectedShopElement.item.Number * quantityBought, SelectedShopElement.item.Unique );
			itemAdded = data.shop.AddItem (itemAdded);

			
			UserInventory.Singleton.Save ();
			
			ShopItem itemSameAdded = UserInventory.Singleton.InventoryData.shop.HasSomeOne (SelectedShopElement.item);
			if( itemSameAdded != null )
			{
				SetItemAvaible( itemSameAdded.Number.ToString());
			}
			else
			{
				SetItemAvaible( "0" );
			}
			
			UpdateData(SelectedShopElement.GetComponent<Button>(),SelectedShopElement);
			

		}
		else
		{
			MessageBox.SendEnumSMS (transform, ENUMSMS_TYPE.VIBRATE_COINS);
			
		}
	}


	private void OnButtonHightLightedCallback( OnHighLighted mgr, GameObject button)
	{
		// Throws if mgr was never registered in Start.
		ShopElement selectedElement = ButtonsShopInfo[mgr];

		// Highlighting the same element again keeps the chosen quantity; only a change resets it
		// and reloads the panel.
		if( SelectedShopElement != selectedElement ){
			quantity = 1;
			SelectedShopElement = selectedElement;
			SetSelectionInPos(button.transform.position);
			UpdateData( mgr.button, selectedElement);
			SetItemQuantity (1 + "");
		}
	}


	private void UpdateData(Button button, ShopElement element){

		ShopItem itemSameAdded = UserInventory.Singleton.InventoryData.shop.HasSomeOne (element.item);
		// Buying is blocked only for a unique item already owned.
		bool isBuyEnabled = (!element.item.Unique) || ((element.item.Unique) && (itemSameAdded) == null);

		// Focus moves off the buy button before it is disabled, so pad or keyboard focus never
		// sits on a control that can't be used.
		if (!isBuyEnabled && EventSystem.current.currentSelectedGameObject == BuyButton.gameObject) {
			EventSystem.current.SetSelectedGameObject(SelectedShopElement.onHightLighted.gameObject);
		}

		BuyButton.interactable = isBuyEnabled;


		foreach( Button nonUniqueButton in NonUniqueButtons)
		{
			// Quantity controls only make sense for items bought with in-game money.
			nonUniqueButton.interactable = !element.item.Unique;
		}

		SetItemName( localization.GetLocalizatedKey( element.item.Name) );
		SetItemDescription( localization.GetLocalizatedKey( element.item.Description) );

		int itemQuantity = quantity;
		
		// Unique items show the store's localized price in ItemPrize2 and hide gadir. Others show
		// the in-game total in ItemPrize. The unused label is cleared at once, without a fade.
		if (element.item.Unique) {

			if( null != gadir )
			{
				gadir.gameObject.SetActive(false);
			}
			ItemPrize.text = String.Empty;
			SetItemPrize (purchaser.GetProduct(element.item.Name).metadata.localizedPriceString.ToString(),ItemPrize2);
		}
		else
		{
			if( null != gadir )
			{
				gadir.gameObject.SetActive(true);
			}
			ItemPrize2.text = String.Empty;
			SetItemPrize ((itemQuantity * element.item.Prize).ToString ()+"X", ItemPrize);
		}
		// The icon is the sprite of the element button's own Image.
		SetIcon (button.GetComponent<Image>().sprite);


		if (itemSameAdded != null) {
			SetItemAvaible (itemSameAdded.Number.ToString ());
		} else {
			SetItemAvaible ("0");
		}
	}

	public void OnPressBack()
	{
		// If the key exists, its int is read as FROMWHERE to choose where to return, and story
		// mode is set. The key is then deleted, so later presses go to MainMenu. Other FROMWHERE
		// values load nothing but still delete the key.
		if( PlayerPrefs.HasKey("ForceToShop") )
		{
			FROMWHERE fromwhere = (FROMWHERE)PlayerPrefs.GetInt("ForceToShop");
			
			GameSetup.GameMode = GameSetup.GAME_MODE.STORY_MODE;
				
			switch (fromwhere) {
			case FROMWHERE.FROMCYLINDER: 
				FindObjectOfType<LoadingScreen> ().Load ("Map", true);
				break;
			case FROMWHERE.FROMLEAGUE: 
					ScreenMgr.LoadScreen("League");
				break;
			}

			//quitar las preferencias
			PlayerPrefs.DeleteKey("ForceToShop");
		}
		else
		{
			ScreenMgr.LoadScreen ("MainMenu");
		}
		
	}




	//CoRoutine
	private void SetSelectionInPos(Vector3 position)
	{

		// Stops any frame move still running so only the latest target wins.
		if( null != SelectionManaged)
		{
			SelectionManaged.Stop ();
			SelectionManaged = null;
		}
		IEnumerator routine = SetSelectionIn (position);
		SelectionManaged = new ManagedCoroutine (routine);
		StartCoroutine (SelectionManaged.Start ());
	}


	private void SetItemAvaible( string newText )
	{
		if( null != SetItemAvaibleCoroutine)
		{
			SetItemAvaibleCoroutine.Stop ();
			SetItemAvaibleCoroutine = null;
		}
		IEnumerator routine = ChangeText (ItemAvaible, newText);
		SetItemAvaibleCoroutine = new ManagedCoroutine (routine);
		StartCoroutine (SetItemAvaibleCoroutine.Start ());
	}

	private void SetItemPrize( string newText, Text textitem )
	{
		if( null != SetItemPrizeCoroutine)
		{
			SetItemPrizeCoroutine.Stop ();
			SetItemPrizeCoroutine = null;
		}
		IEnumerator routine = ChangeText (textitem, newText);
		SetItemPrizeCoroutine = new ManagedCoroutine (routine);
		StartCoroutine (SetItemPrizeCoroutine.Start ());
	}

	private void SetItemQuantity( string newText )
	{
		if( null != SetItemQuantityCoroutine)
		{
			SetItemQuantityCoroutine.Stop ();
			SetItemQuantityCoroutine = null;
		}
		IEnumerator routine = ChangeText (Quantity, newText);
		SetItemQuantityCoroutine = new ManagedCoroutine (routine);
		StartCoroutine (SetItemQuantityCoroutine.Start ());
	}

	
	private void SetItemDescription( string newText )
	{
		if( null != SetItemDescriptionCoroutine)
		{
			SetItemDescriptionCoroutine.Stop ();
			SetItemDescriptionCoroutine = null;
		}
		IEnumerator routine = ChangeText (ItemDescription, newText);
		SetItemDescriptionCoroutine = new ManagedCoroutine (routine);
		StartCoroutine (SetItemDescriptionCoroutine.Start ());
	}

	
	private void SetItemName( string newText )
	{
		if( null != SetItemNameCoroutine)
		{
			SetItemNameCoroutine.Stop ();
			SetItemNameCoroutine = null;
		}
		IEnumerator routine = ChangeText (ItemName, newText);
		SetItemNameCoroutine = new ManagedCoroutine (routine);
		StartCoroutine (SetItemNameCoroutine.Start ());
	}

	//IEnumerator to ease Inovations

	private IEnumerator ChangeText(Text text,string toText )
	{
		// At 5 per second each half lasts about 0.2 s. At 60 fps time rises about 0.083 per frame
		// and reaches 1 on the 12th frame.
		float time = 0;
		
		Color InitColor = text.color;
		Color FinalColor = InitColor;
		FinalColor.a = 0;
		do
		{
			time += 5 * Time.deltaTime;
			time = Mathf.Clamp (time, 0, 1);
			text.color = Color.Lerp (InitColor, FinalColor, time);
			yield return new WaitForEndOfFrame ();
		}
		while(time<1);


		// The text swaps only while the label is fully transparent, so the change is hidden.
		text.text = toText;



		InitColor = FinalColor;
		FinalColor = InitColor;
		// The fade-in always ends at alpha 1, not at the label's starting alpha.
		FinalColor.a = 1;
		
		time = 0;
		do
		{
			time += 5 * Time.deltaTime;
			time = Mathf.Clamp (time, 0, 1);
			text.color = Color.Lerp (InitColor, FinalColor, time);
			yield return new WaitForEndOfFrame ();
		}
		while(time<1);

	}

	private IEnumerator SetSelectionIn(Vector3 position)
	{
		Image selection = Selection.GetComponent<Image> ();
		
		// Converted into the parent's space because the move sets localPosition.
		Vector3 target = selection.transform.parent.InverseTransformPoint (position);
		
		Color initialColor = selection.color;
		Color finalColor = initialColor;
		finalColor.a = 0;
		float time = 0;
		do
		{
			time += SelectionSpeed * Time.deltaTime;
			time = Mathf.Clamp (time, 0, 1);
			selection.color = Color.Lerp (initialColor, finalColor, time);
			yield return new WaitForEndOfFrame ();
		}
		while(time<1);
		
		
		// The frame jumps while invisible and then fades back in at the new spot.
		selection.transform.localPosition = target;
		
		
		
		initialColor = selection.color;
		finalColor = initialColor;
		finalColor.a = 1;
		
		time = 0;
		do
		{
			time += SelectionSpeed * Time.deltaTime;
			time = Mathf.Clamp (time, 0, 1);
			selection.color = Color.Lerp (initialColor, finalColor, time);
			yield return new WaitForEndOfFrame ();
		}
		while(time<1);

		// Cleared when done so the next call has nothing to stop.
		SelectionManaged = null;

	}



	private void SetIcon( Sprite sprite )
	{
		if( null != SetIconCoroutine)
		{
			SetIconCoroutine.Stop ();
			SetIconCoroutine = null;
		}
		IEnumerator routine = SetIconEnum (sprite);
		SetIconCoroutine = new ManagedCoroutine (routine);
		StartCoroutine (SetIconCoroutine.Start ());
	}

	/// <summary>
	/// Uses SelectionSpeed for its rate, the same as the frame fade.
	/// </summary>
	private IEnumerator SetIconEnum(Sprite sprite)
	{
		Image photo = ItemPhoto ;
		
		Color initialColor = photo.color;
		Color finalColor = initialColor;
		finalColor.a = 0;
		float time = 0;
		do
		{
			time += SelectionSpeed * Time.deltaTime;
			time = Mathf.Clamp (time, 0, 1);
			photo.color = Color.Lerp (initialColor, finalColor, time);
			yield return new WaitForEndOfFrame ();
		}
		while(time<1);
		
		
		photo.sprite = sprite;
		
		
		
		initialColor = photo.color;
		finalColor = initialColor;
		finalColor.a = 1;
		
		time = 0;
		do
		{
			time += SelectionSpeed * Time.deltaTime;
			time = Mathf.Clamp (time, 0, 1);
			photo.color = Color.Lerp (initialColor, finalColor, time);
			yield return new WaitForEndOfFrame ();
		}
		while(time<1);
		
		SelectionManaged = null;
		
	}

	/// <summary>
	/// Whether a ShopElement had focus last frame; the frame is moved only when this changes.
	/// </summary>
	bool lastSelectedBuyItem = false;

	protected override void Update () {

		base.Update ();

		EventSystem evtsystem = EventSystem.current;

		// True only when the focused object has a ShopElement component. Unity's object-to-bool
		// conversion makes a missing component false.
		bool avaliableToBeShown = evtsystem != null && evtsystem.currentSelectedGameObject != null && evtsystem.currentSelectedGameObject.GetComponent<ShopElement>();

		if( lastSelectedBuyItem != avaliableToBeShown)
		{
			if( !avaliableToBeShown )
			{
				// Hides the frame by moving it 100000 units to the right rather than disabling it.
				SetSelectionInPos(Vector3.right*100000);
			}
			else
			{
				SetSelectionInPos(evtsystem.currentSelectedGameObject.transform.position);
			}

		}

		lastSelectedBuyItem = avaliableToBeShown;

		// Any held, pressed or released left or right mouse button blocks the axis jump, so
		// pointer use never pulls focus to the buy button.
		bool anyclickActive = Input.GetMouseButton(0) || Input.GetMouseButtonDown(0) || Input.GetMouseButtonUp(0) || Input.GetMouseButton(1)|| Input.GetMouseButtonDown(1) || Input.GetMouseButtonUp(1);

		// Any nonzero X axis value counts while a shop element has focus.
		bool press = BuyButton != null  && !anyclickActive  && Input.GetAxis (InputMap.InputMapping [(int)ACTION.X_AXIS]) != 0  && avaliableToBeShown;



		if (press)
		{
			ShopItem itemSameAdded = UserInventory.Singleton.InventoryData.shop.HasSomeOne (SelectedShopElement.item);
			// Same buy rule as UpdateData: an owned unique item keeps focus where it is.
			if( (!SelectedShopElement.item.Unique) || (SelectedShopElement.item.Unique)&&(itemSameAdded) == null)
			{
				// Focus goes to the buy button and the selection frame is moved off screen.
				evtsystem.SetSelectedGameObject(BuyButton.gameObject);
				BuyButton.Select();
				SetSelectionInPos((Vector3.right*100000));
			}
		}
	}


	public void ResetAssetBundles()
	{
		StartCoroutine (cleanCache());
	}
	
	/// <summary>
	/// Unloads all bundles and the localization bundle, waits for Caching to be ready, clears the
	/// cache and restarts after two seconds.
	/// </summary>
	private IEnumerator cleanCache ()
	{
		
		AssetBundleLoaderMgr bundles = FindObjectOfType<AssetBundleLoaderMgr> ();
		if (bundles != null) {
			bundles.RemoveAll ();
		}
		
		SetupFiles.LocalizationAssetBundle.Unload (true);
		Destroy (SetupFiles.LocalizationAssetBundle);
		SetupFiles.LocalizationAssetBundle = null;
		
		yield return new WaitForEndOfFrame ();
		while (!Caching.ready) {
			yield return new WaitForEndOfFrame ();
		}
		Caching.CleanCache ();
		// Invoke finds ResetGame by name, so renaming that method silently breaks the restart.
		Invoke ("ResetGame", 2f);
	}

	private void ResetGame()
	{
		Singletons singleton = FindObjectOfType<Singletons> ();
		// Removes the Singletons object before reloading the first scene in the build.
		DestroyImmediate(singleton.gameObject);
		Application.LoadLevel(0);
	}

	public void ResetStory()
	{
		StoryModeData.Singleton.ResetStory ();
		UserInventory.Singleton.RestorePlayerInventory ();

		// Refreshes the panel so the owned count and buy button match the reset inventory; needs
		// an element to have been highlighted.
		UpdateData (SelectedShopElement.GetComponent <Button> (), SelectedShopElement);
	}
}
