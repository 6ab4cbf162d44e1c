/*
 * Carries a user name and the new logged-in flag to handlers of an authentication state change.
 * Both values are fixed at construction.
 */
using System;

namespace MELVENIX.Sesam.Wind.Cloud.Shared
{
    public class AuthenticationStateChangedEventArgs : EventArgs
    {
        public AuthenticationStateChangedEventArgs(string userName, bool loggedIn)
        {
            UserName = userName;
            LoggedIn = loggedIn;
        }

        public string UserName { get;}

        public bool LoggedIn { get; }
    }
}
