// Stand-in of the Google Analytics plug-in: SocialHitBuilder (plain: keeps network, action and target for a social hit).
public class SocialHitBuilder
{
    string socialNetwork = string.Empty;
    string socialAction = string.Empty;
    string socialTarget = string.Empty;

    public SocialHitBuilder SetSocialNetwork(string socialNetwork)
    {
        this.socialNetwork = socialNetwork;
        return this;
    }

    public SocialHitBuilder SetSocialAction(string socialAction)
    {
        this.socialAction = socialAction;
        return this;
    }

    public SocialHitBuilder SetSocialTarget(string socialTarget)
    {
        this.socialTarget = socialTarget;
        return this;
    }

    public string GetSocialNetwork() { return socialNetwork; }
    public string GetSocialAction() { return socialAction; }
    public string GetSocialTarget() { return socialTarget; }
}
