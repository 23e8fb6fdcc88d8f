// Stand-in of the Google Analytics plug-in: TimingHitBuilder (plain: keeps category, interval, name and label for a timing hit).
public class TimingHitBuilder
{
    string timingCategory = string.Empty;
    long timingInterval;
    string timingName = string.Empty;
    string timingLabel = string.Empty;

    public string GetTimingCategory() { return timingCategory; }
    public long GetTimingInterval() { return timingInterval; }
    public string GetTimingName() { return timingName; }
    public string GetTimingLabel() { return timingLabel; }
}
