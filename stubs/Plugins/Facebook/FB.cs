// Stand-in of the Facebook SDK for Unity: Facebook.Unity.FB (plain: Init succeeds at once; a login is
// always cancelled by the user, so no one is ever logged in; Graph calls and app requests answer
// with an error; nothing is ever sent over the network).
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        const string NotLoggedIn = "Not logged in (stand-in: no Facebook sign-in)";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            if (callback != null)
            {
                callback(new StandInResult(null, true));
            }
        }

        public static void LogOut()
        {
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
        {
            if (callback != null)
            {
                callback(new StandInResult(NotLoggedIn, false));
            }
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
        {
            if (callback != null)
            {
                callback(new StandInResult(NotLoggedIn, false));
            }
        }
    }
}
