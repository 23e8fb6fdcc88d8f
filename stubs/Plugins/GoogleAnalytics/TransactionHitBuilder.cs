// Stand-in of the Google Analytics plug-in: TransactionHitBuilder (plain: keeps id, affiliation, revenue, tax and shipping for a transaction hit).
public class TransactionHitBuilder
{
    string transactionID = string.Empty;
    string affiliation = string.Empty;
    double revenue;
    double tax;
    double shipping;

    public TransactionHitBuilder SetTransactionID(string transactionID)
    {
        this.transactionID = transactionID;
        return this;
    }

    public TransactionHitBuilder SetAffiliation(string affiliation)
    {
        this.affiliation = affiliation;
        return this;
    }

    public TransactionHitBuilder SetRevenue(double revenue)
    {
        this.revenue = revenue;
        return this;
    }

    public TransactionHitBuilder SetTax(double tax)
    {
        this.tax = tax;
        return this;
    }

    public TransactionHitBuilder SetShipping(double shipping)
    {
        this.shipping = shipping;
        return this;
    }

    public string GetTransactionID() { return transactionID; }
    public string GetAffiliation() { return affiliation; }
    public double GetRevenue() { return revenue; }
    public double GetTax() { return tax; }
    public double GetShipping() { return shipping; }
}
