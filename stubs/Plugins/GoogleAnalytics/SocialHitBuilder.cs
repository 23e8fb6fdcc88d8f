// Stand-in of the Google Analytics plug-in: SocialHitBuilder (plain: keeps network, action and target for a social hit).
public class SocialHitBuilder
{
    string socialNetwork = string.Empty;
    string socialAction = string.Empty;
    string socialTarget = string.Empty;

    public string GetSocialNetwork() { return socialNetwork; }
    public string GetSocialAction() { return socialAction; }
    public string GetSocialTarget() { return socialTarget; }
}
