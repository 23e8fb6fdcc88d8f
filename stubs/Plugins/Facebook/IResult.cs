// Stand-in of the Facebook SDK for Unity: Facebook.Unity.IResult (what every FB answer carries).
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        bool Cancelled { get; }

        string RawResult { get; }
    }
}
