// Stand-in of the Facebook SDK for Unity: Facebook.Unity.HttpMethod (the verb of a Graph call).
namespace Facebook.Unity
{
    public enum HttpMethod
    {
        GET
    }
}
