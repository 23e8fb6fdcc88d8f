// Stand-in of the Facebook SDK for Unity: Facebook.Unity.IAppRequestResult (the answer of FB.AppRequest).
namespace Facebook.Unity
{
    public interface IAppRequestResult : IResult
    {
    }
}
