/*
 * Groups four string properties for a login request: Username, Password, UTCTime and SP.
 */
namespace com.obmevel.fenvimex.Common
{
    public class LoginRequest
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string UTCTime { get; set; }
        public string SP { get; set; }
    }
}
