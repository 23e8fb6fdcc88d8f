// Stand-in of the Google Analytics plug-in: TransactionHitBuilder (plain: keeps id, affiliation, revenue, tax and shipping for a transaction hit).
public class TransactionHitBuilder
{
    string transactionID = string.Empty;
    string affiliation = string.Empty;
    double revenue;
    double tax;
    double shipping;

    public string GetTransactionID() { return transactionID; }
    public string GetAffiliation() { return affiliation; }
    public double GetRevenue() { return revenue; }
    public double GetTax() { return tax; }
    public double GetShipping() { return shipping; }
}
