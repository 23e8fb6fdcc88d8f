// Stand-in of the Facebook SDK for Unity: Facebook.Unity.FacebookDelegate<T> (the answer of an FB call).
namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
}
