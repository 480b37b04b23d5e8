/*
 * Wraps a mobile service user's login reply: user id, result code, temporary flag, wait time,
 * authentication token and message. Each property reads and writes its own private field with no
 * checks. The only constructor requires the user id, so every instance starts with one, although
 * UserId can still be overwritten later.
 */
namespace com.obmevel.SharedElementsNetCore.Containers
{
    public class MobileServiceUserResp
    {
        private string userId;
        private int code;
        private bool isTemp;
        private int timeToWait;



        /// <summary>
        /// Starts as an empty string rather than null, so a reply whose token was never set still
        /// reads as an empty string. The same holds for message.
        /// </summary>
        private string mobileServiceAuthenticationToken = string.Empty;
        private string message = string.Empty;

        /// <summary>
        /// No parameterless constructor is declared, so the only way to build an instance is to
        /// pass a user id. code, isTemp and timeToWait start at 0, false and 0.
        /// </summary>
        public MobileServiceUserResp(string userId)
        {
            this.userId = userId;
        }

        public string Message
        {
            get
            {
                return message;
            }
            set
            {
                this.message = value;
            }
        }
        public int TimetoWait
        {
            get
            {
                return timeToWait;
            }
            set
            {
                this.timeToWait = value;
            }
        }

        public bool IsTemp
        {
            get
            {
                return isTemp;
            }
            set
            {
                this.isTemp = value;
            }
        }


        public string MobileServiceAuthenticationToken
        {
            get
            {
                return mobileServiceAuthenticationToken;
            }
            set
            {
                this.mobileServiceAuthenticationToken = value;
            }
        }

        public string UserId
        {
            get
            {
                return userId;
            }
            set
            {
                this.userId = value;
            }
        }

        public int Code
        {
            get
            {
                return code;
            }
            set
            {
                this.code = value;
            }
        }


    }
}
