// Stand-in of the Google Analytics plug-in: ItemHitBuilder (plain: keeps transaction id, name, SKU, category, price and quantity for an item hit).
public class ItemHitBuilder
{
    string transactionID = string.Empty;
    string name = string.Empty;
    string sku = string.Empty;
    string category = string.Empty;
    double price;
    long quantity;

    public ItemHitBuilder SetTransactionID(string transactionID)
    {
        this.transactionID = transactionID;
        return this;
    }

    public ItemHitBuilder SetName(string name)
    {
        this.name = name;
        return this;
    }

    public ItemHitBuilder SetSKU(string sku)
    {
        this.sku = sku;
        return this;
    }

    public ItemHitBuilder SetCategory(string category)
    {
        this.category = category;
        return this;
    }

    public ItemHitBuilder SetPrice(double price)
    {
        this.price = price;
        return this;
    }

    public ItemHitBuilder SetQuantity(long quantity)
    {
        this.quantity = quantity;
        return this;
    }

    public string GetTransactionID() { return transactionID; }
    public string GetName() { return name; }
    public string GetSKU() { return sku; }
    public string GetCategory() { return category; }
    public double GetPrice() { return price; }
    public long GetQuantity() { return quantity; }
}
