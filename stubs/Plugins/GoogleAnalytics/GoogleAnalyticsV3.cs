// Stand-in of the Google Analytics plug-in: GoogleAnalyticsV3 (plain: nothing is sent anywhere; every
// hit and session change is written to the log with Debug.Log).
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
    static void Hit(string kind, string details)
    {
        Debug.Log("GoogleAnalyticsV3 " + kind + ": " + details);
    }

    static string Num(double value)
    {
        return value.ToString(CultureInfo.InvariantCulture);
    }

    public void StartSession()
    {
        Hit("session", "start");
    }

    public void StopSession()
    {
        Hit("session", "end");
    }

    /// <summary>
    /// This does nothing here, while the plug-in's Dispose releases the platform tracker it uses.
    /// </summary>
    public void Dispose()
    {
    }

    public void LogScreen(string title)
    {
        Hit("screenview", "screen=" + title);
    }

    public void LogScreen(AppViewHitBuilder builder)
    {
        LogScreen(builder.GetScreenName());
    }

    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value)
    {
        Hit("event", "category=" + eventCategory + ", action=" + eventAction + ", label=" + eventLabel + ", value=" + value);
    }

    public void LogEvent(EventHitBuilder builder)
    {
        LogEvent(builder.GetEventCategory(), builder.GetEventAction(), builder.GetEventLabel(), builder.GetEventValue());
    }

    public void LogException(string exceptionDescription, bool isFatal)
    {
        Hit("exception", "description=" + exceptionDescription + ", fatal=" + isFatal);
    }

    public void LogException(ExceptionHitBuilder builder)
    {
        LogException(builder.GetExceptionDescription(), builder.IsFatal());
    }

    public void LogTiming(string timingCategory, long timingInterval, string timingName, string timingLabel)
    {
        Hit("timing", "category=" + timingCategory + ", interval=" + timingInterval + ", name=" + timingName + ", label=" + timingLabel);
    }

    public void LogTiming(TimingHitBuilder builder)
    {
        LogTiming(builder.GetTimingCategory(), builder.GetTimingInterval(), builder.GetTimingName(), builder.GetTimingLabel());
    }

    public void LogSocial(string socialNetwork, string socialAction, string socialTarget)
    {
        Hit("social", "network=" + socialNetwork + ", action=" + socialAction + ", target=" + socialTarget);
    }

    public void LogSocial(SocialHitBuilder builder)
    {
        LogSocial(builder.GetSocialNetwork(), builder.GetSocialAction(), builder.GetSocialTarget());
    }

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping)
    {
        Hit("transaction", "id=" + transID + ", affiliation=" + affiliation + ", revenue=" + Num(revenue) + ", tax=" + Num(tax) + ", shipping=" + Num(shipping));
    }

    public void LogTransaction(TransactionHitBuilder builder)
    {
        LogTransaction(builder.GetTransactionID(), builder.GetAffiliation(), builder.GetRevenue(), builder.GetTax(), builder.GetShipping());
    }

    public void LogItem(string transID, string name, string sku, string category, double price, long quantity)
    {
        Hit("item", "transaction=" + transID + ", name=" + name + ", sku=" + sku + ", category=" + category + ", price=" + Num(price) + ", quantity=" + quantity);
    }

    public void LogItem(ItemHitBuilder builder)
    {
        LogItem(builder.GetTransactionID(), builder.GetName(), builder.GetSKU(), builder.GetCategory(), builder.GetPrice(), builder.GetQuantity());
    }
}
