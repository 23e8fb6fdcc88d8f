// Stand-in of the Google Analytics plug-in: ItemHitBuilder (plain: keeps transaction id, name, SKU, category, price and quantity for an item hit).
public class ItemHitBuilder
{
    string transactionID = string.Empty;
    string name = string.Empty;
    string sku = string.Empty;
    string category = string.Empty;
    double price;
    long quantity;

    public string GetTransactionID() { return transactionID; }
    public string GetName() { return name; }
    public string GetSKU() { return sku; }
    public string GetCategory() { return category; }
    public double GetPrice() { return price; }
    public long GetQuantity() { return quantity; }
}
