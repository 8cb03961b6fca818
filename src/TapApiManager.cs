/*
 * Talks to a remote REST service for sign-in and for moving two currencies, premium and earned,
 * between a per-user vault and the game. Each public call builds a JSON body with Json.NET, starts
 * a UnityWebRequest inside a coroutine, and hands the reply text to lambdas that parse it, store
 * the result through FendeLio's setters and then call the caller's success or failure callback.
 * All service calls except Login read FendeLio.CurrentUser for the user ID or bearer token, so
 * Login must succeed first. Checkout and check-in chain a limits read, a vault read and a vault
 * update, then post a queue record. A flag makes a second move wait until the first has answered.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Text;
using AlmeRel.Unity.Settings;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace AlmeRel.Unity
{
    public class TapApiManager : MonoBehaviour
    {
                //============================================================================
        //Utility network methods
        private UnityWebRequest WebRequestType(string url, string json, string requestType = "POST")
        {
            // Builds an unsent request with the given verb. The body is the UTF-8 bytes of json,
            // and the reply is buffered so callbacks can read downloadHandler.text. No
            // Authorization header is set here, so callers that need one add it before the
            // coroutine starts.
            UnityWebRequest tapWebRequest = new UnityWebRequest(url, requestType);
            byte[] bodyRaw = System.Text.Encoding.UTF8.GetBytes(json);

            tapWebRequest.uploadHandler = new UploadHandlerRaw(bodyRaw);
            tapWebRequest.downloadHandler = new DownloadHandlerBuffer();
            tapWebRequest.SetRequestHeader(TapVariables.HeadContent, TapVariables.HeadContentValue);

            return tapWebRequest;
        }

        /// <summary>
        /// Sends a request using the POST method
        /// </summary>
        /// <param name="web"></param>
        /// <param name="success"></param>
        /// <param name="failure"></param>
        /// <returns></returns>
        private IEnumerator SendPostRequest(UnityWebRequest web, Action<string> success = null, Action<int, string> failure = null)
        {
            // Suspends the coroutine until the request finishes. Both callbacks may be null, and
            // each outcome calls at most one of them.
            yield return web.Send();
            if (web.isNetworkError)
            {
                if (failure != null)
                {
                    // On a network error the message is web.error rather than a server body, so
                    // failure handlers downstream receive plain text, not JSON.
                    failure((int)web.responseCode, web.error);
                }
            }
            else
            {
                // POST accepts either TapVariables.Success or TapVariables.CreateSuccess. Any
                // other status passes the code and the raw body to failure.
                if (web.responseCode == TapVariables.Success || web.responseCode == TapVariables.CreateSuccess)
                {
                    if (success != null)
                    {
                        success(web.downloadHandler.text);
                    }
                }
                else
                {
                    if (failure != null)
                    {
                        failure((int)web.responseCode, web.downloadHandler.text);
                    }
                }
            }
            // Disposed only after the callbacks return. The callbacks must therefore read the body
            // synchronously, which every caller here does.
            web.Dispose();
        }

        /// <summary>
        /// Sends a request using the GET method
        /// </summary>
        /// <param name="url">Url to make a get request to</param>
        /// <param name="success">Callback function when the request returns with a response</param>
        /// <param name="failure">Callback function when the request has failed to make a response. Returns http response code and the json response as parameters</param>
        /// <returns></returns>
        public IEnumerator SendGetRequest(string url, Action<string> success = null, Action<int, string> failure = null)
        {
            // GET builds its own request rather than using WebRequestType, because it sends no
            // body.
            UnityWebRequest web = new UnityWebRequest(url, "GET");
            web.downloadHandler = new DownloadHandlerBuffer();
            web.SetRequestHeader(TapVariables.HeadContent, TapVariables.HeadContentValue);
            // Reads FendeLio.CurrentUser.UserToken, so a signed-in user is required. With a null
            // CurrentUser this line throws, and because StartCoroutine runs the coroutine up to
            // its first yield, the exception surfaces at the StartCoroutine call.
            web.SetRequestHeader(TapVariables.HeadAuthorization, TapVariables.HeadBearer + FendeLio.CurrentUser.UserToken);

            yield return web.Send();

            if (web.isNetworkError)
            {
                if (failure != null)
                {
                    failure((int)web.responseCode, web.error);
                }
            }
            else
            {
                // Unlike POST, GET treats only TapVariables.Success as success.
                if (web.responseCode == TapVariables.Success)
                {
                    if (success != null)
                    {
                        success(web.downloadHandler.text);
                    }
                }
                else
                {
                    if (failure != null)
                    {
                        failure((int)web.responseCode, web.downloadHandler.text);
                    }
                }
            }
            web.Dispose();
        }

        /// <summary>
        /// Sends a request using the PUT method
        /// </summary>
        /// <param name="url">Url to make a put request to</param>
        /// <param name="json">Json body sent to the api</param>
        /// <param name="success">Callback function when the request returns with a response</param>
        /// <param name="failure">Callback function when the request has failed to make a response. Returns http response code and the json response as parameters</param>
        /// <returns></returns>
        public IEnumerator SendPutRequest(string url, string json, Action<string> success = null, Action<int, string> failure = null)
        {
            // PUT follows the same flow as GET but carries a UTF-8 JSON body, and it also accepts
            // only TapVariables.Success.
            UnityWebRequest web = new UnityWebRequest(url, "PUT");

            byte[] bodyRaw = Encoding.UTF8.GetBytes(json);
            web.uploadHandler = new UploadHandlerRaw(bodyRaw);

            web.downloadHandler = new DownloadHandlerBuffer();
            web.SetRequestHeader(TapVariables.HeadContent, TapVariables.HeadContentValue);
            web.SetRequestHeader(TapVariables.HeadAuthorization, TapVariables.HeadBearer + FendeLio.CurrentUser.UserToken);

            yield return web.Send();

            if (web.isNetworkError)
            {
                if (failure != null)
                {
                    failure((int)web.responseCode, web.error);
                }
            }
            else
            {
                if (web.responseCode == TapVariables.Success)
                {
                    if (success != null)
                    {
                        success(web.downloadHandler.text);
                    }
                }
                else
                {
                    if (failure != null)
                    {
                        failure((int)web.responseCode, web.downloadHandler.text);
                    }
                }
            }
            web.Dispose();
        }

        //============================================================================
        //AlmeRel Api calls
        public void Login(string userName, string password, Action<ITapUser> success = null, Action<int, string> failure = null)
        {
            // The body has the form {"session":{"username":"u","password":"p"}}, with the Session
            // fields nested under a single "session" property.
            Session session = new Session { username = userName, password = password };
            JProperty sessionProperty = new JProperty("session", JObject.FromObject(session));
            JObject tapSessionWrapper = new JObject(sessionProperty);
            string json = JsonConvert.SerializeObject(tapSessionWrapper);

            // Sent without an Authorization header, since no token exists before sign-in.
            string url = TapVariables.BaseApiURL + TapVariables.ApiSignin;
            UnityWebRequest tapwebrequest = WebRequestType(url, json, "POST");
            StartCoroutine(SendPostRequest(tapwebrequest, response => {
                    // Reads data.username, data.user_token and data.user_id. A missing key yields
                    // a null token, so the call throws inside this callback.
                    JObject jsonresp    = JObject.Parse(response);
                    var tapuserdata     = jsonresp["data"];
                    var username        = tapuserdata["username"].ToString();
                    var userToken       = tapuserdata["user_token"].ToString();
                    var userId          = tapuserdata["user_id"].ToObject<int>();
                    var tapUser         = new TapUser(userId, username, userToken);
                    // The user is stored in FendeLio before success runs. Inside success,
                    // IsLoggedIn is therefore already true whenever the token is non-empty.
                    FendeLio.SetCurrentUser(tapUser);
                    if (success != null)
                    {
                        success(tapUser);
                    }

            }, (code, response) => {
                if (failure != null)
                {
                    // On a network error the response is the error text, which is not JSON, so
                    // DeserializeFailureResponse returns it wrapped with the parse exception.
                    string message = DeserializeFailureResponse(response);
                    failure(code, message);
                }
            }));            
        }

        public void Logout(string userName, Action<string> success = null, Action<int, string> failure = null)
        {
            // Only the username is set, so the serialized session carries a null password.
            Session session = new Session { username = userName };
            JProperty sessionProperty = new JProperty("session", JObject.FromObject(session));
            JObject tapSessionWrapper = new JObject(sessionProperty);
            string json = JsonConvert.SerializeObject(tapSessionWrapper);

            string url = TapVariables.BaseApiURL + TapVariables.ApiSignout ;
            // Sign-out is sent as DELETE with a JSON body, reusing the POST coroutine, which
            // accepts either success code.
            UnityWebRequest tapwebrequest = WebRequestType(url, json, "DELETE");
            // Uses the current user's bearer token, so CurrentUser must be set when Logout is
            // called.
            tapwebrequest.SetRequestHeader(TapVariables.HeadAuthorization, TapVariables.HeadBearer + FendeLio.CurrentUser.UserToken);
            StartCoroutine(SendPostRequest(tapwebrequest, response => {
                // The current user is cleared on every successful reply, even when success is
                // null, and before the reply is parsed.
                FendeLio.SetCurrentUser(null);
                if (success != null)
                {
                    // data.detail is parsed only when a caller wants the message.
                    JObject jsonresp = JObject.Parse(response);
                    var tapuserdata = jsonresp["data"];
                    var logoutMessages = tapuserdata["detail"].ToString();
                    success(logoutMessages);

                }

            }, (code, response) => {
                if (failure != null)
                {
                    string message = DeserializeFailureResponse(response);
                    failure(code, message);
                }
            }));
        }

        public void RenewToken(string userName, string password, Action<ITapUser> success = null, Action<int, string> failure = null)
        {
            // Same session body as Login, but the request also carries the current bearer token.
            Session session             = new Session { username = userName, password = password };
            JProperty sessionProperty   = new JProperty("session", JObject.FromObject(session));
            JObject tapSessionWrapper   = new JObject(sessionProperty);
            string json                 = JsonConvert.SerializeObject(tapSessionWrapper);

            string url = TapVariables.BaseApiURL + TapVariables.ApiRenewToken;
            UnityWebRequest tapwebrequest = WebRequestType(url, json, "POST");
            tapwebrequest.SetRequestHeader(TapVariables.HeadAuthorization, TapVariables.HeadBearer + FendeLio.CurrentUser.UserToken);
            StartCoroutine(SendPostRequest(tapwebrequest, response => {
                JObject jsonresp    = JObject.Parse(response);
                var tapuserdata     = jsonresp["data"];
                var username        = tapuserdata["username"].ToString();
                // The renewal reply uses the keys new_token and id, not Login's user_token and
                // user_id. The rebuilt user replaces CurrentUser.
                var userToken       = tapuserdata["new_token"].ToString();
                var userId          = tapuserdata["id"].ToObject<int>();
                var tapUser         = new TapUser(userId,username, userToken);
                FendeLio.SetCurrentUser(tapUser);
                if (success != null)
                {
                    success(tapUser);
                }

            }, (code, response) => {
                if (failure != null)
                {
                    string message = DeserializeFailureResponse(response);
                    failure(code, message);
                }
            }));
        }

        /// <summary>
        /// Get Your 'Vault' Information. This includes:
        /// Earned Currency, Premium Currency, Import Count, Export Count for this Game Title
        /// </summary>
        /// <param name="success">Callback function of the Vault Information</param>
        /// <param name="failure">Callback function for Failure Response</param>
        public void GetVaultsInfo(Action<ITapVault> success = null, Action<int, string> failure = null)
        {
            // The path is the base URL, the vault route, the user ID, "/games/", then
            // Settings.AppID. It needs both CurrentUser and Settings to be non-null.
            // UpdateVaultInfo PUTs to this same URL.
            string url = TapVariables.BaseApiURL + TapVariables.ApiGetVaultByGame + FendeLio.CurrentUser.UserID + "/games/" + FendeLio.Settings.AppID;
            StartCoroutine(SendGetRequest(url, response => {
                // Each successful read replaces FendeLio.CurrentVault before the caller's success
                // runs.
                ITapVault tapvaultResponse = DeserializeVaultObject(response);
                FendeLio.SetCurrentVault(tapvaultResponse);
                if (success != null)
                {
                    success(tapvaultResponse);
                }
            }, (code, response) => {
                if (failure != null)
                {
                    string message = DeserializeFailureResponse(response);
                    failure(code, message);
                }
            }));
        }

        private void GetStandardVaultInfo(Action<ITapStandardCurrencyVault> success = null, Action<int, string> failure = null)
        {
            // Game-wide limits, so the path carries AppID but no user ID.
            string url = TapVariables.BaseApiURL + TapVariables.ApiGet + TapVariables.ApiGetStdVaultByGame + FendeLio.Settings.AppID;
            StartCoroutine(SendGetRequest(url, response => {
                // Stored as FendeLio.CurrentStandardVault. CheckoutCurrency and CheckinCurrency
                // read their maximums from this value.
                ITapStandardCurrencyVault stdvaultResponse = DeserializeStandardCurrencyVaultObject(response);
                FendeLio.SetCurrentStandardVault(stdvaultResponse);
                if (success != null)
                {
                    success(stdvaultResponse);
                }
            }, (code, response) => {
                if (failure != null)
                {
                    string message = DeserializeFailureResponse(response);
                    failure(code, message);
                }
            }));
        }

        #region Deprecated
        private void CheckoutPremiumCurrency(int value, string type, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
                GetVaultsInfo(successResp =>
                {
                }, (code, response) => {
                    if (failure != null)
                    {
                        string message = DeserializeFailureResponse(response);
                        failure(code, message);
                    }
                });
            
        }

        private void CheckoutEarnedCurrency(int value, string type, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
                GetVaultsInfo(successResp =>
                {
                }, (code, response) => {
                    if (failure != null)
                    {
                        string message = DeserializeFailureResponse(response);
                        failure(code, message);
                    }
                });
            
        }
        #endregion

        public void CheckoutCurrency(int premiumCurrencyValue, int earnedCurrencyValue, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
            // If a move is in flight, a coroutine polls every frame and re-enters this method with
            // the same arguments once the flag clears. The re-entry sets the flag again
            // synchronously, so when several calls are waiting, the first to resume takes the flag
            // and the others keep waiting.
            if (isMovingCurrency)
            {
                StartCoroutine(WaitForCurrencyMove(() => CheckoutCurrency(premiumCurrencyValue, earnedCurrencyValue, success, failure)));
                return;
            }
            // The flag is set before any request, so a call made meanwhile queues behind this one.
            // From here on, success and failure are the wrapped versions that clear the flag, and
            // each branch below ends by calling one of them. The wrapped failure is never null, so
            // the null checks below always pass.
            isMovingCurrency = true;
            success = EndCurrencyMove(success);
            failure = EndCurrencyMove(failure);

            // The limits are read first and the live vault second, so the count check uses values
            // fetched just before the update.
            GetStandardVaultInfo(successRes => {

                int _dailyExportCountMax    = successRes.DailyExportCountMax;
                TapCurrentData _tapCurrentData = new TapCurrentData(premiumCurrencyValue, earnedCurrencyValue);

                GetVaultsInfo(successResp => {

                    int _checkDailyExportCount = successResp.DailyExportCount;

                    // Example: with a maximum of 3 and a current count of 2, the move passes and
                    // the count sent becomes 3. With a count of 3, the move fails with 400 and no
                    // update is sent.
                    if (_checkDailyExportCount < _dailyExportCountMax)
                    {

                        // The new balances are the fetched ones plus the amounts. For example,
                        // premium 100 and earned 40 with a checkout of 10 and 5 sends 110 and 45.
                        // The import count is sent back unchanged.
                        int _remainingPremiumCurrency   = successResp.PremiumCurrency + premiumCurrencyValue;
                        int _remainingEarnedCurrency    = successResp.EarnedCurrency + earnedCurrencyValue;
                        _checkDailyExportCount++;

                        // After the update answers, OnStandardExportQueue records the move in the
                        // export queue, whether the update succeeded or failed.
                        UpdateVaultInfo(successResp.VaultID, 
                                        _remainingPremiumCurrency, 
                                        _remainingEarnedCurrency, 
                                        successResp.DailyImportCount, 
                                        _checkDailyExportCount, 
                                        _tapCurrentData, 
                                        success, 
                                        failure, 
                                        OnStandardExportQueue);
                    }
                    else
                    {
                        if (failure != null)
                        {
                            // This 400 is produced locally, not by the server.
                            failure(400, "You have exceeded the daily limit");
                        }

                    }

                }, failure);
            }, failure);
            
        }

        public void CheckinCurrency(int premiumCurrencyValue, int earnedCurrencyValue, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
            if (isMovingCurrency)
            {
                StartCoroutine(WaitForCurrencyMove(() => CheckinCurrency(premiumCurrencyValue, earnedCurrencyValue, success, failure)));
                return;
            }
            isMovingCurrency = true;
            success = EndCurrencyMove(success);
            failure = EndCurrencyMove(failure);

            GetStandardVaultInfo(successRes => {

                // Check-in also reads the per-move amount maximums for each currency, which
                // checkout does not use.
                int _dailyImportCountMax    = successRes.DailyImportCountMax;
                int _dailyImportPremiumCurrencyMax = successRes.DailyPremiumCurrencyImportMax;
                int _dailyImportEarnedCurrencyMax = successRes.DailyEarnedCurrencyImportMax;
                TapCurrentData _tapCurrentData = new TapCurrentData(premiumCurrencyValue, earnedCurrencyValue);

                GetVaultsInfo(successResp => {

                    int _checkDailyImportCount = successResp.DailyImportCount;

                    // Three checks must all pass: the import count is below its maximum, and each
                    // amount is within its maximum. The amount checks compare this call's amounts
                    // only, not a total over the day. Example: with limits 3, 100 and 50 and a
                    // count of 2, amounts of 80 and 20 pass, while a premium amount of 120 fails.
                    if (_checkDailyImportCount < _dailyImportCountMax && premiumCurrencyValue <= _dailyImportPremiumCurrencyMax && earnedCurrencyValue <= _dailyImportEarnedCurrencyMax)
                    {
                        // The balances drop by the amounts. For example, 500 and 300 less 80 and
                        // 20 sends 420 and 280. The export count passes through unchanged.
                        int _remainingPremiumCurrency   = successResp.PremiumCurrency - premiumCurrencyValue;
                        int _remainingEarnedCurrency    = successResp.EarnedCurrency - earnedCurrencyValue;
                        _checkDailyImportCount++;

                        // The import count goes in fourth position and the export count fifth,
                        // matching the UpdateVaultInfo parameter order.
                        UpdateVaultInfo(successResp.VaultID, 
                                        _remainingPremiumCurrency, 
                                        _remainingEarnedCurrency, 
                                        _checkDailyImportCount, 
                                        successResp.DailyExportCount, 
                                        _tapCurrentData, 
                                        success, 
                                        failure, 
                                        OnStandardImportQueue);
                    }
                    else
                    {
                        if (failure != null)
                        {
                            failure(400, "You have exceeded the daily limit");
                        }

                    }
                }, failure);
            }, failure);
            
        }

        static Action<ITapVault> OnStandardCheckoutSuccess;
        static Action<ITapVault> OnStandardCheckinSuccess;

        /// <summary>
        /// Set from the start of a checkout or check-in until it answers. Both write the balances
        /// they read, so one started meanwhile waits for it, and reads what it wrote.
        /// </summary>
        private bool isMovingCurrency;

        /// <summary>
        /// Checks the flag once per frame, and runs move on the first frame that finds it clear.
        /// </summary>
        private IEnumerator WaitForCurrencyMove(Action move)
        {
            while (isMovingCurrency)
            {
                yield return null;
            }
            move();
        }

        /// <summary>
        /// Wraps a checkout or check-in callback so that the next one may start when it runs.
        /// </summary>
        private Action<ITapVault> EndCurrencyMove(Action<ITapVault> success)
        {
            // Clears the flag before calling the caller's callback, so a move started from inside
            // that callback runs at once instead of waiting a frame.
            return vault => {
                isMovingCurrency = false;
                if (success != null)
                {
                    success(vault);
                }
            };
        }

        private Action<int, string> EndCurrencyMove(Action<int, string> failure)
        {
            // The same applies to failures, so a refused or failed move also releases the flag.
            return (code, message) => {
                isMovingCurrency = false;
                if (failure != null)
                {
                    failure(code, message);
                }
            };
        }

        private void OnStandardVaultInfoFailure(int errorCode, string message)
        {
            Debug.LogError("Error: " + errorCode + " " + message);
        }

        private void OnStandardExportQueue(TapCurrentData currentData)
        {
            // Forwards the amounts and the update outcome to the export queue post.
            StandardCurrencyExportQueue(currentData.CurrentPremium, currentData.CurrentEarned, currentData.isSuccess);
        }

        private void OnStandardImportQueue(TapCurrentData currentData)
        {
            // Forwards the amounts and the update outcome to the import queue post.
            StandardCurrencyImportQueue(currentData.CurrentPremium, currentData.CurrentEarned, currentData.isSuccess);
        }

        private void UpdateVaultInfo(int _vaultID, int _premiumCurrency, int _earnedCurrency, int _importCount, int _exportCount, TapCurrentData _tapCurrentData, Action<ITapVault> success = null, Action<int, string> failure = null, Action<TapCurrentData> analyticsAction = null)
        {
            // Writes the whole vault state in one PUT to the same URL GetVaultsInfo reads. The
            // body has the form {"data":{"type":"vault","attributes":{...}}}.
            string getvaultUrl      = TapVariables.BaseApiURL + TapVariables.ApiGetVaultByGame + FendeLio.CurrentUser.UserID + "/games/" + FendeLio.Settings.AppID;
            JObject jsonValue       = CreateVaultJObject(_vaultID, _premiumCurrency, _earnedCurrency, _importCount, _exportCount);
            JProperty jsonData      = new JProperty("data", jsonValue);
            JObject jsonVaultValue  = new JObject(jsonData);
            string json             = JsonConvert.SerializeObject(jsonVaultValue);
            
            StartCoroutine(SendPutRequest(getvaultUrl, json, response => {
                ITapVault tapvaultResponse = DeserializeVaultObject(response);
                // The server's reply, not the values that were sent, becomes CurrentVault.
                FendeLio.SetCurrentVault(tapvaultResponse);
                if (success != null)
                {
                    // The caller's callback runs before the queue record, so the move flag is
                    // already clear when the queue post starts.
                    success(tapvaultResponse);
                }
                if (analyticsAction != null)
                {
                    // isSuccess is set on the shared TapCurrentData just before the queue action
                    // reads it.
                    _tapCurrentData.isSuccess = true;
                    analyticsAction(_tapCurrentData);
                }
            }, (code, response) => {
                if (failure != null)
                {
                    string message = DeserializeFailureResponse(response);
                    failure(code, message);
                }
                if (analyticsAction != null)
                {
                    _tapCurrentData.isSuccess = false;
                    analyticsAction(_tapCurrentData);
                }
            }));
        }

        private void StandardCurrencyExportQueue(int _premiumCurrency, int _earnedCurrency, bool completed)
        {
            // Posts a body of the form {"standard_currency_export_queue":{earned_export_value,
            // premium_export_value, type "export", completed}} with the bearer token.
            JObject jsonValue = CreateStdExportQueueJObject(_premiumCurrency, _earnedCurrency, "export", completed);
            JProperty jsonData = new JProperty("standard_currency_export_queue", jsonValue);
            JObject jsonObjectValue = new JObject(jsonData);
            string json = JsonConvert.SerializeObject(jsonObjectValue);
            
            string url                  = TapVariables.BaseApiURL + TapVariables.ApiGet + TapVariables.ApiStdExportQueue + FendeLio.CurrentUser.UserID +"/games/" + FendeLio.Settings.AppID;
            UnityWebRequest webrequest  = WebRequestType(url, json,"POST");

            webrequest.SetRequestHeader(TapVariables.HeadAuthorization, TapVariables.HeadBearer + FendeLio.CurrentUser.UserToken);

            // Both callbacks are null, so the reply is dropped and nothing reports a failed post.
            StartCoroutine(SendPostRequest(webrequest, null, null));
            
        }

        private void StandardCurrencyImportQueue(int _premiumCurrency, int _earnedCurrency, bool completed)
        {
            // Same shape as the export post, using the import keys, type "import" and the import
            // queue route.
            JObject jsonValue = CreateStdImportQueueJObject(_premiumCurrency, _earnedCurrency, "import", completed);
            JProperty jsonData = new JProperty("standard_currency_import_queue", jsonValue);
            JObject jsonObjectValue = new JObject(jsonData);
            string json = JsonConvert.SerializeObject(jsonObjectValue);

            string url                  = TapVariables.BaseApiURL + TapVariables.ApiGet + TapVariables.ApiStdImportQueue + FendeLio.CurrentUser.UserID + "/games/" + FendeLio.Settings.AppID;
            UnityWebRequest webrequest  = WebRequestType(url, json, "POST");
            
            webrequest.SetRequestHeader(TapVariables.HeadAuthorization, TapVariables.HeadBearer + FendeLio.CurrentUser.UserToken);

            StartCoroutine(SendPostRequest(webrequest, null, null));
            
        }

        /// <summary>
        /// Creates a JObject to send to the TapApi Server
        /// </summary>
        /// <param name="vaultId"></param>
        /// <param name="premiumCurrency"></param>
        /// <param name="earnedCurrency"></param>
        /// <param name="importCount"></param>
        /// <param name="exportCount"></param>
        /// <returns></returns>
        private JObject CreateVaultJObject(int vaultId, int premiumCurrency, int earnedCurrency, int importCount, int exportCount)
        {
            // Only the balances and the two daily counts are sent. The user and game are
            // identified by the URL.
            return new JObject
            {
                {"type", "vault" },
                {"attributes" , new JObject
                {
                    {"premium_currency", premiumCurrency },
                    {"earned_currency", earnedCurrency },
                    {"daily_import_count", importCount },
                    {"daily_export_count", exportCount }
                } }
            };
        }

        private JObject CreateStdExportQueueJObject(int premiumExportValue, int earnedExportValue, string type, bool completed)
        {
            return new JObject
            {
                {"earned_export_value", earnedExportValue },
                {"premium_export_value", premiumExportValue },
                {"type", type },
                {"completed", completed }
            };
        }

        private JObject CreateStdImportQueueJObject(int premiumImportValue, int earnedImportValue, string type, bool completed)
        {
            return new JObject
            {
                {"earned_import_value", earnedImportValue },
                {"premium_import_value", premiumImportValue },
                {"type", type },
                {"completed", completed }
            };
        }

        /// <summary>
        /// Deserializes json object to the ITapVault
        /// </summary>
        /// <param name="jsonresponse"></param>
        /// <returns></returns>
        private ITapVault DeserializeVaultObject(string jsonresponse)
        {
            // Expects data.type and data.id, plus data.attributes holding user_id,
            // premium_currency, game_id, earned_currency and the two daily counts. A missing key
            // gives a null token, and the call throws a NullReferenceException.
            JObject jsonresp    = JObject.Parse(jsonresponse);
            var tapvaultdata    = jsonresp["data"];
            var type            = tapvaultdata["type"].ToString();
            var vaultId         = tapvaultdata["id"].ToObject<int>();
            var attr            = tapvaultdata["attributes"];
            var userId          = attr["user_id"].ToObject<int>();
            var premiumCurrency = attr["premium_currency"].ToObject<int>();
            var gameId          = attr["game_id"].ToObject<int>();
            var earnedCurrency  = attr["earned_currency"].ToObject<int>();
            var dailyImportCount = attr["daily_import_count"].ToObject<int>();
            var dailyExportCount = attr["daily_export_count"].ToObject<int>();
            return new TapVault(type, vaultId, userId, premiumCurrency, gameId, earnedCurrency, dailyImportCount, dailyExportCount);
        }

        private ITapStandardCurrencyVault DeserializeStandardCurrencyVaultObject(string jsonresponse)
        {
            JObject jsonresp        = JObject.Parse(jsonresponse);
            var tapstdvaultdata     = jsonresp["data"];
            var type                = tapstdvaultdata["type"].ToString();
            var vaultId             = tapstdvaultdata["id"].ToObject<int>();
            var attr                = tapstdvaultdata["attributes"];
            var gameId              = attr["game_id"].ToObject<int>();
            // Reads the daily import and export count maximums, then the premium and earned import
            // amount maximums.
            var dailyImportCountMax = attr["daily_user_import_count_max"].ToObject<int>();
            var dailyExportCountMax = attr["daily_user_export_count_max"].ToObject<int>();
            var dailyPremiumMax     = attr["daily_premium_currency_import_max"].ToObject<int>();
            var dailyEarnedMax      = attr["daily_earned_currency_import_max"].ToObject<int>();

            return new TapStandardCurrencyVault(type, vaultId, gameId, dailyImportCountMax, dailyExportCountMax, dailyPremiumMax, dailyEarnedMax);
        }

        /// <summary>
        /// Deserializes the Tap Open Server Error Messages
        /// </summary>
        /// <param name="jsonresponse"></param>
        /// <returns></returns>
        private string DeserializeFailureResponse(string jsonresponse)
        {
            try
            {
                // Expects a body of the form {"errors":[{"detail":"..."}]} and returns the detail
                // of the first error.
                JObject jsonresp = JObject.Parse(jsonresponse);
                var failureResp = jsonresp["errors"].ToObject<JArray>();
                return failureResp[0]["detail"].ToString();
            }
            catch(JsonReaderException jsonErr)
            {
                // A body that is not JSON, such as network error text, returns the exception text
                // together with the raw body.
                return string.Format("Exception : '{0}' , Json Response : {1} ", jsonErr, jsonresponse);
            }
            catch(NullReferenceException nullRefException)
            {
                // When there is no "errors" key, the null token throws here, and the stack trace
                // becomes the message.
                return nullRefException.StackTrace;
            }
            catch(ArgumentOutOfRangeException outOfRangeException)
            {
                // When "errors" is an empty array, index 0 is out of range, and the stack trace is
                // again returned. Other exception types are not caught.
                return outOfRangeException.StackTrace;
            }
        }

        //============================================================================
    }
}
