// Stand-in for the Facebook SDK (Facebook.Unity.FB): initialises, but nobody is ever logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
    }

    public interface ILoginResult : IResult
    {
    }

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            // Always false here, unlike the Facebook SDK, which reports whether a user is logged
            // in.
            get { return false; }
        }

        public static void Init(InitDelegate onInitComplete)
        {
            IsInitialized = true;
            if (onInitComplete != null)
                onInitComplete();
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            if (callback != null)
                callback(new LoginResult());
        }

        public static void LogOut()
        {
        }

        private class LoginResult : ILoginResult
        {
        }
    }
}
