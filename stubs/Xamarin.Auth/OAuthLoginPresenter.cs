// Sign-in stand-in (the account provider's login page): signs in the account in STANDIN_EMAIL,
// whose id_token is an unsigned JWT holding that email, or reports an error when it is unset.
using System;
using System.Collections.Generic;
using System.Text;

namespace Xamarin.Auth.Presenters
{
    public class OAuthLoginPresenter
    {
        public void Login(OAuth2Authenticator authenticator)
        {
            var email = Environment.GetEnvironmentVariable("STANDIN_EMAIL");
            if (string.IsNullOrWhiteSpace(email))
            {
                authenticator.OnError("No account is signed in on this device.");
                return;
            }
            var idToken = Encode("{\"alg\":\"none\",\"typ\":\"JWT\"}") + "." + Encode($"{{\"email\":\"{email}\",\"aud\":\"{authenticator.ClientId}\"}}") + ".";
            authenticator.OnSucceeded(new Account(email, new Dictionary<string, string> { ["id_token"] = idToken }));
        }

        static string Encode(string json) =>
            Convert.ToBase64String(Encoding.UTF8.GetBytes(json)).TrimEnd('=').Replace('+', '-').Replace('/', '_');
    }
}
