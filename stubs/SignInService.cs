// Stand-in for the account sign-in service: signs any user name in and returns a new random token.
using System;

namespace Evritra.Modern.Utilities
{
    /// <summary>
    /// Account sign-in service
    /// </summary>
    public static class SignInService
    {
        public static string SignIn(string userName) => Guid.NewGuid().ToString("N");
    }
}
