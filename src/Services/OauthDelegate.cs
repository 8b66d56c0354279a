/*
 * Callbacks for the three outcomes of an OAuth sign-in: completed with a token, failed with a
 * message and event args, or canceled.
 */
using System.Threading.Tasks;
using Xamarin.Auth;

namespace BrineRio.Services
{
    public interface OauthDelegate
    {
        Task OnAuthenticationCompleted(OauthToken token);
        Task OnAuthenticationFailed(string message, AuthenticatorErrorEventArgs exception);
        Task OnAuthenticationCanceled();
    }
}
