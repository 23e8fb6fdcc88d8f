// Stand-in of the Google Analytics plug-in: EventHitBuilder (plain: keeps category, action, label and value for an event hit).
public class EventHitBuilder
{
    string eventCategory = string.Empty;
    string eventAction = string.Empty;
    string eventLabel = string.Empty;
    long eventValue;

    public string GetEventCategory() { return eventCategory; }
    public string GetEventAction() { return eventAction; }
    public string GetEventLabel() { return eventLabel; }
    public long GetEventValue() { return eventValue; }
}
