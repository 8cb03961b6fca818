/*
 * Gathers the SDK's network constants behind static read-only properties. These cover the API base
 * address, request header names and values, endpoint paths, a registration site address and the
 * expected HTTP success codes. Callers build a request address by appending a path to BaseApiURL,
 * which an environment variable can override. Most paths have no leading slash, so they join
 * cleanly onto a base that ends in one. ApiGetStdVaultByGame is the exception and starts with a
 * slash. The queue and vault paths end in a slash.
 */
namespace AlmeRel.Unity
{
    public class TapVariables
    {
        //live url
        private const string baseApiURL = "https://api.economy.example/";
        /// <summary>
        /// Name of the environment variable that BaseApiURL reads on every access; the value is
        /// never cached.
        /// </summary>
        private const string apiUrlVariable = "ALMEREL_API_URL";

        //headers
        private const string headContent = "Content-Type";
        private const string headContentValue = "application/json";
        private const string headAuthorization = "Authorization";
        /// <summary>
        /// The trailing space lets a token be concatenated directly: "Bearer " + "abc" gives
        /// "Bearer abc".
        /// </summary>
        private const string headBearer = "Bearer ";

        //links
        private const string apiSignin = "sdk/v1/sign_in";
        private const string apiSignout = "sdk/v1/sign_out";
        /// <summary>
        /// Lives under api/v1, unlike the sign-in and sign-out paths, which sit under sdk/v1.
        /// </summary>
        private const string apiRenewToken = "api/v1/renew_token";
        private const string apiGetVaultByGame = "sdk/v1/vaults/users/";
        private const string apiStdExportQueue = "standardcurrencyexportqueues/users/";
        private const string apiStdImportQueue = "standardcurrencyimportqueues/users/";
        private const string apiGetStdVaultByGame = "/standardcurrencyvaults/game/";
        /// <summary>
        /// The bare sdk/v1/ prefix that the sign-in, sign-out and vault-by-game paths also start
        /// with.
        /// </summary>
        private const string apiGet = "sdk/v1/";
        /// <summary>
        /// A full site address rather than a path, so it is not joined to BaseApiURL.
        /// </summary>
        private const string createAccountUrl = "https://economy.example";

        //status codes
        private const int successCode = 200;
        /// <summary>
        /// HTTP 201 Created, kept separate from the plain 200 OK in successCode.
        /// </summary>
        private const int successCreate = 201;

        public TapVariables()
        {

        }

        /// <summary>
        /// ALMEREL_API_URL when it is set (ending in a slash, as the paths are appended straight
        /// to it), else the live url.
        /// </summary>
        public static string BaseApiURL
        {
            get
            {
                // Read afresh each time, so changing the variable while running takes effect on
                // the next access. The value is returned as is, with no slash added.
                string url = System.Environment.GetEnvironmentVariable(apiUrlVariable);
                // An empty value counts the same as an unset one, so the live address is used in
                // both cases.
                return string.IsNullOrEmpty(url) ? baseApiURL : url;
            }
        }


        /// <summary>
        /// TapUI's Register opens this in the browser instead of sending a request.
        /// </summary>
        public static string URLCreateAccount
        {
            get
            {
                return createAccountUrl;
            }
        }

        public static string HeadContent
        {
            get
            {
                return headContent;
            }
        }

        public static string HeadContentValue
        {
            get
            {
                return headContentValue;
            }
        }

        public static string HeadAuthorization
        {
            get
            {
                return headAuthorization;
            }
        }

        public static string HeadBearer
        {
            get
            {
                return headBearer;
            }
        }

        public static string ApiGet
        {
            get
            {
                return apiGet;
            }
        }

        public static string ApiSignin
        {
            get
            {
                return apiSignin;
            }
        }

        public static string ApiStdExportQueue
        {
            get
            {
                return apiStdExportQueue;
            }
        }

        public static string ApiStdImportQueue
        {
            get
            {
                return apiStdImportQueue;
            }
        }

        public static string ApiSignout
        {
            get
            {
                return apiSignout;
            }
        }

        public static string ApiRenewToken
        {
            get
            {
                return apiRenewToken;
            }
        }

        public static string ApiGetVaultByGame
        {
            get
            {
                return apiGetVaultByGame;
            }
        }

        public static string ApiGetStdVaultByGame
        {
            get
            {
                return apiGetStdVaultByGame;
            }
        }

        /// <summary>
        /// HTTP 200 OK.
        /// </summary>
        public static int Success
        {
            get
            {
                return successCode;
            }
        }

        public static int CreateSuccess
        {
            get
            {
                return successCreate;
            }
        }
    }
}
