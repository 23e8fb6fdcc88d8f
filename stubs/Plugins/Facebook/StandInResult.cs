// Stand-in of the Facebook SDK for Unity: the one answer the stand-in FB gives (an error or a
// cancel; never a success).
namespace Facebook.Unity
{
    internal class StandInResult : ILoginResult, IGraphResult, IAppRequestResult
    {
        public StandInResult(string error, bool cancelled)
        {
            Error = error;
            Cancelled = cancelled;
            RawResult = string.Empty;
        }

        public string Error { get; private set; }

        public bool Cancelled { get; private set; }

        public string RawResult { get; private set; }
    }
}
