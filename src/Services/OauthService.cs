/*
 * Gets a sign-in token for the delegate. A token already kept in SecureStorage is handed over at
 * once; otherwise an OAuth2 login page is shown, and its outcome reaches the delegate through the
 * authenticator's Completed or Error handlers. On success, the email is read from the id_token's
 * JWT payload and the token is saved, so later calls skip the login page.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xamarin.Auth;
using Xamarin.Auth.Presenters;
using Xamarin.Essentials;

namespace BrineRio.Services
{
    /// <summary>
    /// Signs the volunteer in once and keeps the token in SecureStorage for later sign-ins.
    /// </summary>
    public class OauthService
    {
        private const string TokenKey = "OauthToken";

        /// <summary>
        /// When the login page is shown, this returns once the page has been presented; the result
        /// arrives later, through the delegate's callbacks only.
        /// </summary>
        public async Task AuthenticateAsync(OauthDelegate oauthDelegate)
        {
            var saved = await LoadOauthToken();
            if (saved != null)
            {
                await oauthDelegate.OnAuthenticationCompleted(saved);
                return;
            }

            var authenticator = new OAuth2Authenticator("brinerio-mobile", "openid email",
                new Uri("https://accounts.example/o/oauth2/auth"), new Uri("brinerio:/oauth2redirect"));
            authenticator.Completed += async (sender, e) =>
            {
                if (!e.IsAuthenticated)
                {
                    await oauthDelegate.OnAuthenticationCanceled();
                    return;
                }
                // Because the email is taken from the token's own payload, the saved OauthToken
                // needs nothing beyond the id_token property.
                var idToken = e.Account.Properties["id_token"];
                var token = new OauthToken { IdToken = idToken, Email = (string)ReadJwtPayload(idToken)["email"] };
                await SaveOauthToken(token);
                await oauthDelegate.OnAuthenticationCompleted(token);
            };
            authenticator.Error += async (sender, e) => await oauthDelegate.OnAuthenticationFailed(e.Message, e);

            new OAuthLoginPresenter().Login(authenticator);
        }

        public async Task<OauthToken> LoadOauthToken()
        {
            var json = await SecureStorage.GetAsync(TokenKey);
            return json == null ? null : JsonConvert.DeserializeObject<OauthToken>(json);
        }

        /// <summary>
        /// A null token signs out.
        /// </summary>
        public async Task SaveOauthToken(OauthToken token)
        {
            if (token == null)
                SecureStorage.Remove(TokenKey);
            else
                await SecureStorage.SetAsync(TokenKey, JsonConvert.SerializeObject(token));
        }

        private static JObject ReadJwtPayload(string jwt)
        {
            // The JWT payload is base64url, so '-' and '_' are turned back into '+' and '/' before
            // Convert can read it.
            var payload = jwt.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Pads the payload to a multiple of four. A 22-character payload gets (4 - 22 % 4) % 4
            // = 2 '=' characters, and a 24-character one gets none.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }
    }
}
