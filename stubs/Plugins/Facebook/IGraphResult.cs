// Stand-in of the Facebook SDK for Unity: Facebook.Unity.IGraphResult (the answer of FB.API).
namespace Facebook.Unity
{
    public interface IGraphResult : IResult
    {
    }
}
