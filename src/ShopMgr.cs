using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Builds the shop grid from UnityShop items, shows the selected item's details and spends virtual
/// money on purchases.
/// </summary>
public class ShopMgr : MonoBehaviour {

	public ColorBlock colors;
	public RectTransform ScrollView;
	public Texture2D texture;
	public RectTransform content;
	public UnityShop unityShop;
	public GameObject AddToCartPannel;
	public Text Name;
	public Text Description;
	public Text Prize;
	public Image image;
	public Button BuyButton;
	public Button LastButtonPressed;
	public Image lastImage;
	InventoryMgr inventoryMgr;
	UserInventory inventory;
	List<Button> buttons = new List<Button>();
	Texture2D textureCopy;
	public Text Money;

	public Vector2 buttonSize = 60 * Vector2.one;
	public Vector2 initialOffset = 2 * new Vector2 (1, -1);

	/// <summary>
	/// Se inicializa el Shop donde los items se sacan de la información de la clase UnityShop
	/// </summary>
	void Start () 
	{
		inventoryMgr = FindObjectOfType<InventoryMgr> ();
		inventory = FindObjectOfType <UserInventory>();
		unityShop = FindObjectOfType<UnityShop> ();
		if (AddToCartPannel != null)
			AddToCartPannel.SetActive (false);
		// Runs after the lookups above because InitializeShop reads inventory to hide plugins
		// already bought; UnityShop must exist or this throws.
		InitializeShop (unityShop.MyShopInventary.ShopItems, buttonSize, initialOffset);
		UpdateMoney();
	}

	/// <summary>
	/// Actualiza el texto de la pantalla con el valor actual del dinero
	/// </summary>
	void UpdateMoney()
	{
		if (Money != null)
		{
			Money.text = "Cash " + inventory.InventoryData.VirtualMoney;
		}
	}

	/// <summary>
	/// Resetea botones
	/// </summary>
	public void ForceReset()
	{
		// Buttons are rebuilt from scratch so a purchase of a unique item or a restored inventory
		// changes which buttons appear.
		foreach(Button bt in buttons)
		{
			Destroy(bt.gameObject);
		}
		buttons.Clear();
		buttons.TrimExcess();
		InitializeShop (unityShop.MyShopInventary.ShopItems, buttonSize, initialOffset);
		UpdateMoney();
	}

	/// <summary>
	/// Se resetea el mundo por si algún cable u elemento restaurado fuera necesario para recoger el item
	/// </summary>
	public void RestorePlayerShop()
	{
		// Order matters: story and inventory are restored before both managers rebuild, so the
		// rebuilt buttons see the restored inventory.
		StoryModeData.Singleton.ResetStory ();
		inventory.RestorePlayerInventory ();
		inventoryMgr.ForceReset ();
		ForceReset ();
	}
		
	
	/// <summary>
	/// Inicializa el shop contruyendo los botones en el ScrollView
	/// </summary>
	private void InitializeShop(List<ShopItem> items, Vector2 buttonSize, Vector2 initialOffset)
	{
		//Reiniciar el contenedor del scroll
		content.gameObject.transform.localPosition = Vector3.zero;
		//Tamaño de la barra de scroll
		float scrollbarSize = ScrollView.GetComponent<ScrollRect> ().verticalScrollbar.gameObject.GetComponent<RectTransform> ().rect.width;
		//Anchura del scroll view descontandole las barras initialOffset.x * 2 (laterales) y el tamaño de la barra de rolado
		int width = (int)(ScrollView.rect.width - 2 * initialOffset.x - scrollbarSize);
		//Numero átomos de la fila
		int atomWidth = (int)(width / buttonSize.x);

		float x = 0;
		// y starts at the offset and only moves downward, so -y at the end is the total content
		// height.
		float y = initialOffset.y;
		int column = 0;
		int row = 0;
		// Only the first item that is shown gets selected, so the detail panel never starts empty
		// when there is at least one item.
		bool cont = true;

		foreach (ShopItem info in items) 
        {   
			//No mostrar plugins que ya han sido comprados
			if (info.GetType () == ShopItem.ITEM_TYPE.APPLICATION_PLUGIN && inventory.HasItem(info))
				continue;

			//Posición en el contenedor
			x = initialOffset.x + column * buttonSize.x;
			
			//Construcción del botón
			Button bt = CreateButton(column.ToString() + "_" + row.ToString(), content, new Vector3(x, y, 0), new Vector2(buttonSize.x * 0.95f, buttonSize.y * 0.95f), null, info);					
			buttons.Add (bt);

			//Inicializar la información como activa
			if (cont) 
			{
				SetItem (bt, info);
				cont = false;
			}

			//Componente para la carga de la imagen
			LoadImageFromUrl li = bt.gameObject.AddComponent<LoadImageFromUrl> ();
			li.MyRect = bt.gameObject.GetComponent<RectTransform> ();
			li.URL = info.Source;
			li.Begin(ScrollView.gameObject.GetComponent<RectTransform>(), bt.gameObject.GetComponent<RectTransform>());

			//Siguiente posición
			if (column < atomWidth)
				column++;

			if (column >= atomWidth) 
            {
				column = 0;
				row++;
				y -= buttonSize.y;
			}
		}
		if (column > 0)
			y -= buttonSize.y;
		//Ajustar el tamaño del contenedor a los elementos
		content.sizeDelta = new Vector2 (ScrollView.rect.width - 10 * initialOffset.x - scrollbarSize, -y);
	}
	
	//Below is a function I've made to automatically create buttons the way I need them.
	public Button CreateButton(string name, Transform panel, Vector3 position, Vector2 size, UnityEngine.Events.UnityAction method, ShopItem item){
		GameObject button = new GameObject();
		
		button.name = name;
		
		// Setting parent directly keeps world position; localScale and localPosition are set
		// afterwards to undo any parent scaling.
		button.transform.parent = panel;
		
		button.AddComponent<RectTransform>();
		Button bt = button.AddComponent<Button>();
		bt.colors = colors;
		Image img = button.AddComponent<Image>();
		bt.image = img;
		// Top-left anchor and pivot make position the button's top-left corner, matching the
		// downward-negative y used by InitializeShop.
		button.GetComponent<RectTransform>().anchorMin = new Vector2 (0, 1);
		button.GetComponent<RectTransform>().anchorMax = new Vector2 (0, 1);
		button.GetComponent<RectTransform>().pivot = new Vector2 (0, 1);
		button.GetComponent<RectTransform>().localScale = Vector2.one;
		button.GetComponent<RectTransform>().sizeDelta = size;
		
		// The lambda captures this button and item, so every click reports its own item.
		button.GetComponent<Button>().onClick.AddListener(()=>{OnClickShopItem(button.GetComponent<Button>(), item);});
		
		//Asignamos la posición.
		button.transform.localPosition = position;
		return bt;
	}

	/// <summary>
	/// Se ha pulsado un item del shop
	/// </summary>
	void OnClickShopItem(Button button, ShopItem item)
	{
		SetItem (button, item);
	}

	/// <summary>
	/// Asigna la información del item
	/// </summary>
	void SetItem(Button button, ShopItem item)
	{
		if (AddToCartPannel != null)
			AddToCartPannel.SetActive (true);

		if (Name != null)
			Name.text = item.Name;
		if (Description != null)
			Description.text = item.Description;
		if (Prize != null)
			Prize.text = item.Prize + " Euro";

		// lastImage is picked up in Update, which copies its sprite into the detail image once and
		// clears it.
		LastButtonPressed = button;
		lastImage = button.GetComponent<Image> ();
		if (BuyButton != null) 
        {
			// Listeners are cleared first so a single Buy press never buys every item selected
			// before.
			BuyButton.onClick.RemoveAllListeners ();
			BuyButton.onClick.AddListener (() => {OnBuy(button.GetComponent <Button>(), item);});
		}
	}

    /// <summary>
    /// Se compra un objeto
    /// </summary>
    void OnBuy(Button button, ShopItem item)
    {
		// Nothing happens when money is short; no message is shown.
		if(inventory.InventoryData.VirtualMoney >= item.Prize)
		{
			inventory.InventoryData.VirtualMoney -= item.Prize;
			
			if (inventory.InventoryData.shop == null)
				inventory.InventoryData.shop = new Shop ();
			//Se añade una copia pues un mismo item se puede comprar varias veces
			ShopItem it = new ShopItem (item.Name, item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique);
			// AddItem's result replaces the copy, so the stored instance is what the inventory
			// manager receives.
			it = inventory.InventoryData.shop.AddItem (it);
			// Saved before the manager is notified, so a failure later still leaves the spent
			// money and item on disk.
			inventory.Save ();
			inventoryMgr.AddItem (it, true);
			
			UpdateMoney ();

			// Unique items are hidden after purchase by rebuilding the grid.
			if (item.Unique) 
            {
				ForceReset ();
			}
		}
    }

	/// <summary>
	/// Se ha completado una compra del item
	/// </summary>
	void OnPurchase(string id, object userObj)
	{
		// userObj must be a ShopItem; anything else yields null and the copy below throws.
		ShopItem item = userObj as ShopItem;
		if (inventory.InventoryData.shop == null)
			inventory.InventoryData.shop = new Shop ();
		//Se añade una copia pues un mismo item se puede comprar varias veces
		ShopItem it = new ShopItem (item.Name, item.Type, item.Prize, item.Description, item.Source, item.Number, item.Unique);
		item = inventory.InventoryData.shop.AddItem (it);
		inventory.Save ();
		inventoryMgr.AddItem (it, true);
		UpdateMoney ();
	}

    /// <summary>
    /// Activación de imagen produces nullReference :/ ...hay que cambiarla solo cuando se requiera.
    /// </summary>
    void Update () 
	{
		// Runs only on the frame after a selection, because lastImage is set to null at the end.
		if (image != null && lastImage != null && lastImage.sprite != null) 
		{
			// The previous copy and sprite are destroyed before replacing them, so reselecting
			// does not pile up textures.
			if (textureCopy != null) 
            {
				Destroy (textureCopy);
				textureCopy = null;
			}

			if (image.sprite != null) 
            {
				Destroy (image.sprite);
				image.sprite = null;
			}

			//Copia para no hacer shadow de la original
			textureCopy = Instantiate (lastImage.sprite.texture);
			image.sprite = Sprite.Create (textureCopy, new Rect (0, 0, textureCopy.width, textureCopy.height), Vector2.zero);
			
			lastImage = null;
		}
	}
}
