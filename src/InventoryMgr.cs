/*
 * Lays out the shop items of the scene's UserInventory as a grid of generated buttons inside a
 * scroll view's content, left to right and then row by row downward. Start measures how many
 * buttons fit across and then calls Refresh, which passes each item to AddItem; AddItem either
 * updates an existing button's count or creates a new one at the current column and row. The
 * position counters, the name-to-button dictionary and the button list persist between calls, so
 * later AddItem calls continue the same grid. ForceReset destroys every button and rebuilds from
 * scratch.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class InventoryMgr : MonoBehaviour
{
    public Font font;
    public Material fontMaterial;
    public ColorBlock colors;
    public RectTransform ScrollView;

    
    public Texture2D texture;
    /// <summary>
    /// Grid cell size in pixels; each generated button is 95% of this, which leaves a small gap
    /// between neighbours.
    /// </summary>
    public Vector2 buttonSize = 60 * Vector2.one;
    /// <summary>
    /// Margin from the content's top-left corner; x is added to every button's x, and y is the
    /// first row's y (negative means downward).
    /// </summary>
    public Vector2 initialOffset = 2 * new Vector2(1, -1);
    public RectTransform content;

 
    public UserInventory Inventory;

    /// <summary>
    /// Columns per row, computed once in Start from the scroll view width.
    /// </summary>
    private int numItemsInX;
    private float scrollwidth;
    private float currentX;
    private float currentY;
    /// <summary>
    /// Column of the next button (0-based) in the current row; rowIndex counts completed rows.
    /// </summary>
    private int index = 0;
    private int rowIndex = 0;

    /// <summary>
    /// Keyed by ShopItem.Name, so each name gets at most one button; AddItem uses it to detect
    /// repeats.
    /// </summary>
    public Dictionary<string, Button> InventaryItem = new Dictionary<string, Button>();
    private List<Button> buttons = new List<Button>();

    void Start()
    {
        // Refresh reads Inventory.InventoryData, so a UserInventory must exist in the scene before
        // Start runs.
        Inventory = FindObjectOfType<UserInventory>();
        scrollwidth = ScrollView.GetComponent<ScrollRect>().verticalScrollbar.gameObject.GetComponent<RectTransform>().rect.width;
        // Usable width is the scroll view width minus both side margins and the vertical
        // scrollbar. Example: 300 wide, offset x 2, scrollbar 20 gives 300 - 4 - 20 = 276, and 276
        // / 60 truncates to 4 columns.
        int swidth= (int)(ScrollView.rect.width- (2*initialOffset.x) - scrollwidth);
        numItemsInX = (int)(swidth / buttonSize.x);

        currentX = 0;
        currentY = initialOffset.y;
        Refresh();
    }

    /// <summary>
    /// Clears the dictionary, the layout counters and all button objects, then lays out the current
    /// shop again.
    /// </summary>
    public void ForceReset()
    {

        InventaryItem.Clear();

        currentX = 0;
        currentY = 0;
        index = 0;
        rowIndex = 0;

        foreach (Button b in buttons)
        {
            Destroy(b.gameObject);
        }

        buttons.Clear();
        buttons.TrimExcess();

        Refresh();
    }

    public void Refresh()
    {
        // With no shop loaded, nothing is built and the layout counters keep their values.
        if (Inventory.InventoryData.shop != null)
        {
            InitializeShop(Inventory.InventoryData.shop.ShopItems, buttonSize, initialOffset);
        }
    }

    private void InitializeShop(List<ShopItem> items, Vector2 buttonSize, Vector2 initialOffset)
    {
        // Moves the content back to its origin before adding buttons.
        content.transform.localPosition = Vector3.zero;

        foreach (ShopItem item in items)
        {
            AddItem(item);
        }

        UpdateSize();
    }

    void UpdateSize()
    {
        // Height covers every full row plus one more row when the last row is partly filled.
        // Example: 5 items with 4 columns and offset y -2 leave currentY at -62 and index at 1, so
        // height is 62 + 60 = 122.
        content.sizeDelta = new Vector2(ScrollView.rect.width - (10*initialOffset.x)-scrollwidth, -currentY + (index > 0 ? buttonSize.y : 0));
    }

    /// <summary>
    /// Pass updateSize as true when adding a single item outside InitializeShop, so the content
    /// grows to include it.
    /// </summary>
    public void AddItem(ShopItem item,bool updateSize=false)
    {
        // A repeated name only refreshes the count label. Unique items have no Text child, so for
        // them nothing changes.
        if(InventaryItem.ContainsKey(item.Name))
        {
            Text tx = InventaryItem[item.Name].GetComponentInChildren<Text>();
            if (tx != null)
            {
                tx.text = item.Number.ToString();
            }
            return;
        }

        // Example with 60-pixel cells and offset x 2: columns 0 to 3 sit at x 2, 62, 122 and 182.
        currentX =initialOffset.x+ index * buttonSize.x;

        // The object name is column_row, for example 2_1.
        Button button = CreateButton(index.ToString() + "_" + rowIndex.ToString(), content, new Vector3(currentX, currentY, 0), new Vector2(buttonSize.x * 0.95f, buttonSize.y * 0.95f), null, item);
        InventaryItem.Add(item.Name, button);
        buttons.Add(button);
        LoadImageFromUrl urlLoader = button.gameObject.AddComponent<LoadImageFromUrl>();
        urlLoader.MyRect = button.GetComponent<RectTransform>();
        urlLoader.URL = item.Source;
        urlLoader.Begin(ScrollView.GetComponent<RectTransform>(), button.GetComponent<RectTransform>());

        // After the increment, a full row wraps to column 0 and moves y down one cell. If
        // numItemsInX is 0, index stays 0 and each item starts a new row.
        if (index < numItemsInX)
            index++;

        if (index >= numItemsInX)
        {

            index = 0;
            rowIndex += 1;
            currentY -= buttonSize.y;
        }

        if (updateSize)
            UpdateSize();
    }


    /// <summary>
    /// Builds a button object with a child for the label, parented to panel, sized and placed from
    /// its top-left corner, with a click listener bound to item.
    /// </summary>
    public Button CreateButton(string name,Transform panel, Vector3 position, Vector2 size, UnityEngine.Events.UnityAction method,ShopItem item)
    {


        GameObject buttonObject = new GameObject();
        GameObject textgameO = new GameObject();

        textgameO.transform.parent = buttonObject.transform;
        textgameO.transform.localPosition = Vector3.zero;
        textgameO.transform.localScale = Vector3.one;
        textgameO.transform.localRotation = Quaternion.identity;

        buttonObject.name=name;
        buttonObject.transform.parent=panel;

        RectTransform rectT=buttonObject.AddComponent<RectTransform>();
        Button button=buttonObject.AddComponent<Button>();

        // Only non-unique items get a count label.
        if(!item.Unique)
        {
            Text text = textgameO.AddComponent<Text>();
            text.font = font;
            text.material = fontMaterial;
            text.text = item.Number.ToString();
            text.alignment = TextAnchor.MiddleCenter;
            text.horizontalOverflow = HorizontalWrapMode.Overflow;
            text.verticalOverflow = VerticalWrapMode.Truncate;
            text.color = Color.black;
        }


        button.colors = colors;

        Image image = buttonObject.AddComponent<Image>();
        button.image = image;

        // Top-left anchors and pivot make localPosition an offset from the content's top-left,
        // which is why rows move down through negative y.
        buttonObject.GetComponent<RectTransform>().anchorMin = new Vector2(0, 1);
        buttonObject.GetComponent<RectTransform>().anchorMax = new Vector2(0, 1);
        buttonObject.GetComponent<RectTransform>().pivot = new Vector2(0, 1);
        buttonObject.GetComponent<RectTransform>().sizeDelta = size;
        buttonObject.GetComponent<RectTransform>().localScale = Vector3.one;

        buttonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => { OnClickShopItem(buttonObject.GetComponent<UnityEngine.UI.Button>(),item); });
        buttonObject.transform.localPosition = position;
        return button;
   }


    void OnClickShopItem(Button button,ShopItem item)
    {

    }


    void Update()
    {

    }


}
