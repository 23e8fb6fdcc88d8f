// Stand-in of the Facebook SDK for Unity: Facebook.Unity.ILoginResult (the answer of a login).
namespace Facebook.Unity
{
    public interface ILoginResult : IResult
    {
    }
}
