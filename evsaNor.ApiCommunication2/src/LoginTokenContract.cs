/*
 * Token response from the login endpoint. ToString and the implicit string conversion give the
 * Authorization header value: token type, a space, then access token, e.g. "bearer abc".
 */
namespace evsaNor.ApiCommunication2
{
    public class LoginTokenContract
    {
        #region Public Properties

        public string access_token { get; set; }
        public string token_type { get; set; }
        public int expires_in { get; set; }

        #endregion Public Properties

        #region Public Methods

        public override string ToString()
        {
            return token_type + " " + access_token;
        }

        public static implicit operator string(LoginTokenContract token)
        {
            return token.ToString();
        }

        #endregion Public Methods
    }
}
