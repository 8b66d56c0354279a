namespace BrineRio.Services
{
    /// <summary>
    /// The signed-in account: its email and the id_token sent with uploads.
    /// </summary>
    public class OauthToken
    {
        public string Email { get; set; }
        public string IdToken { get; set; }
    }
}
