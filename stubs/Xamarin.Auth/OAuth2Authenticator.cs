// Replacement for Xamarin.Auth's OAuth2Authenticator and its results; the account provider's
// sign-in page is stood in for by Presenters.OAuthLoginPresenter.
using System;
using System.Collections.Generic;

namespace Xamarin.Auth
{
    public class Account
    {
        /// <summary>
        /// The username is dropped here, while Xamarin.Auth's Account keeps it as Username.
        /// </summary>
        public Account(string username, IDictionary<string, string> properties)
        {
            Properties = new Dictionary<string, string>(properties);
        }

        public Dictionary<string, string> Properties { get; }
    }

    public class AuthenticatorCompletedEventArgs : EventArgs
    {
        public AuthenticatorCompletedEventArgs(Account account) => Account = account;

        public Account Account { get; }
        public bool IsAuthenticated => Account != null;
    }

    public class AuthenticatorErrorEventArgs : EventArgs
    {
        public AuthenticatorErrorEventArgs(string message) => Message = message;

        public string Message { get; }
    }

    public class OAuth2Authenticator
    {
        /// <summary>
        /// Only the client id is kept. Scope and both URLs are ignored here, though Xamarin.Auth
        /// builds its authorize request from them.
        /// </summary>
        public OAuth2Authenticator(string clientId, string scope, Uri authorizeUrl, Uri redirectUrl)
        {
            ClientId = clientId;
        }

        public string ClientId { get; }

        public event EventHandler<AuthenticatorCompletedEventArgs> Completed;
        public event EventHandler<AuthenticatorErrorEventArgs> Error;

        public void OnSucceeded(Account account) => Completed?.Invoke(this, new AuthenticatorCompletedEventArgs(account));

        public void OnError(string message) => Error?.Invoke(this, new AuthenticatorErrorEventArgs(message));
    }
}
