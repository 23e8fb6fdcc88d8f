// Stand-in of the Google Analytics plug-in: AppViewHitBuilder (plain: keeps the screen name for a screen hit).
public class AppViewHitBuilder
{
    string screenName = string.Empty;

    public string GetScreenName() { return screenName; }
}
