using System;
using AlmeRel.Unity;
using AlmeRel.Unity.Settings;
using AlmeRel.Unity.UI;
using UnityEngine;

namespace AlmeRel.Unity
{
    /// <summary>
    /// Static entry point. Init must run once before any other static call, because the
    /// call-throughs use the TapApiManager that Init adds, and the URLs read Settings.
    /// </summary>
    [AddComponentMenu("AlmeRel/Unity/Core/FendeLio", 1)]
    public class FendeLio : MonoBehaviour
    {
        static FendeLio _instance;
        static TapApiManager tapApiManager;
        static ITapSettings tapSettings;
        static TapObjectWrapper tapWrapper;

        public static ITapUser CurrentUser { get; private set; }

        public static ITapVault CurrentVault { get; private set; }

        public static ITapStandardCurrencyVault CurrentStandardVault { get; private set; }

        public static ITapGameScore GameScore { get; private set; }

        public static ITapSettings Settings { get { return tapSettings; } }

        public static bool IsLoggedIn
        {
            get {
                // Only checks that a token is present; nothing here asks the server whether it is
                // still accepted.
                if (CurrentUser == null)
                    return false;

                if (string.IsNullOrEmpty(CurrentUser.UserToken))
                    return false;

                return true;
            }
        }

        public static bool IsTapUIActive
        {
            get {
                if (tapWrapper == null)
                    return false;

                // activeSelf reflects only this object's own flag, so a hidden parent does not
                // make this false.
                return tapWrapper.tapUI.activeSelf;
                    
            }
        }

        /// <summary>
        /// Gets called when ever you want to instantite the AlmeRel in your scene
        /// </summary>
        public static void Init()
        {
            // A second call warns and returns before reloading settings or adding another
            // TapApiManager.
            if (_instance == null)
            {
                GameObject go = new GameObject("FendeLio");
                _instance = go.AddComponent<FendeLio>();
                // DontDestroyOnLoad keeps this object, and so the coroutines its TapApiManager
                // runs, across scene loads.
                DontDestroyOnLoad(_instance.gameObject);
            }
            else
            {
                Debug.LogWarning("FendeLio.Init() has already been called");
                return;
            }
            tapSettings     = Resources.Load<TapSettings>("AlmeRelSettings");
            // A missing settings asset is only logged. Calls that build URLs from Settings.AppID
            // will then throw.
            if(Settings == null)
            {
                Debug.LogError("Could not find AlmeRel Setting file. Please create under AlmeRel --> Settings");
            }
            // The manager sits on the persistent object so that requests in flight survive scene
            // changes.
            tapApiManager   = _instance.gameObject.AddComponent<TapApiManager>();

            // Empty placeholders keep CurrentVault, CurrentStandardVault and GameScore non-null
            // until the first server answers replace the vaults.
            FendeLio.SetCurrentVault(new TapVault());
            FendeLio.SetCurrentStandardVault(new TapStandardCurrencyVault());
            FendeLio.SetGameScoreEnvironment(new TapGameScore());
        }

        public static void Login(string userName, string password, Action<ITapUser> success = null, Action<int, string> failure = null)
        {
            tapApiManager.Login(userName, password, success, failure);
        }

        public static void Logout(string userName, Action<string> success = null, Action<int, string> failure = null)
        {
            tapApiManager.Logout(userName, success, failure);
        }

        public static void RenewToken(string userName, string password, Action<ITapUser> success = null, Action<int, string> failure = null)
        {
            tapApiManager.RenewToken(userName, password, success, failure);
        }

        public static void EnableLoginUI()
        {
            if (tapWrapper != null)
            {
                tapWrapper.EnableUIObject();
            }
            else
            {
                GameObject tapUI;
                GameObject tapUI_Copy;
                // The first call instantiates the prefab. Later calls only reactivate that same
                // copy, so only one copy exists while tapWrapper holds it.
                tapUI = Resources.Load<GameObject>("TapUI");
                tapUI_Copy = Instantiate(tapUI);
                // Instantiate appends "(Clone)" to the name; this restores the prefab's name.
                tapUI_Copy.name = tapUI.name;
                tapUI_Copy.AddComponent<TapUI>();

                tapWrapper = new TapObjectWrapper(tapUI_Copy);
            }      
        }

        /// <summary>
        /// Get Your Vault Information. Use this when you want to get the latest standings for a your game title
        /// </summary>
        /// <param name="success">TapVault Information</param>
        /// <param name="failure">Failure Response</param>
        public static void GetVaultInfo(Action<ITapVault> success = null, Action<int, string> failure = null)
        {
            tapApiManager.GetVaultsInfo(success, failure);
        }

        [Obsolete("This method is Obsolete. Use CheckoutCurrency instead")]
        public static void CheckoutPremiumCurrency(int value, string type, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
        }

        [Obsolete("This method is Obsolete. Use CheckoutCurrency instead")]
        public static void CheckoutEarnedCurrency(int value, string type, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
        }

        /// <summary>
        /// This method allow a user to check out currency from "Vault" to "Game Score Environment".
        /// Game Score Environment is just your game
        /// </summary>
        /// <param name="premiumCurrency">Total Premium Currency you are checking out</param>
        /// <param name="earnedCurrency">Total Earned Currency you are checking out</param>
        /// <param name="success">Callback function with Vault Information</param>
        /// <param name="failure">Callback function for Failure Response</param>
        public static void CheckoutCurrency(int premiumCurrency, int earnedCurrency, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
            // The server is asked for the limits, then the vault, then the vault is updated. A
            // call made while another checkout or check-in runs waits for it.
            tapApiManager.CheckoutCurrency(premiumCurrency, earnedCurrency, success, failure);
        }

        /// <summary>
        /// This method allow a user to check in currency from "Game Score Environment" to "Vault".
        /// Game Score Environment is just your game
        /// </summary>
        /// <param name="premiumCurrency">Total Premium Currency you are checking in</param>
        /// <param name="earnedCurrency">Total Earned Currency you are checking in</param>
        /// <param name="success">Callback function with Vault Information</param>
        /// <param name="failure">Callback function for Failure Response</param>
        public static void CheckinCurrency(int premiumCurrency, int earnedCurrency, Action<ITapVault> success = null, Action<int, string> failure = null)
        {
            tapApiManager.CheckinCurrency(premiumCurrency, earnedCurrency, success, failure);
        }

        /// <summary>
        /// Sets the TapUser information 
        /// </summary>
        /// <param name="tapuser"></param>
        public static void SetCurrentUser(ITapUser tapuser)
        {
            // Passing null clears the local login, as a successful Logout does.
            CurrentUser = tapuser;
        }

        /// <summary>
        /// Sets the ITapVault information. This method should only be use in the 
        /// "TapApiManager.cs"
        /// </summary>
        /// <param name="tapvault"></param>
        public static void SetCurrentVault(ITapVault tapvault)
        {
            CurrentVault = tapvault;
        }

        /// <summary>
        /// Sets the TapStandardCurrencyVault information. Should  only be used in
        /// "TapApiManager.cs"
        /// </summary>
        /// <param name="standardtapvault"></param>
        public static void SetCurrentStandardVault(ITapStandardCurrencyVault standardtapvault)
        {
            CurrentStandardVault = standardtapvault;
        }

        private static void SetGameScoreEnvironment(ITapGameScore gameScore)
        {
            GameScore = gameScore;
        }

        /// <summary>
        /// Converts a string to an int
        /// </summary>
        /// <param name="inputText">text to convert</param>
        /// <returns></returns>
        public static int GetIntFromText(string inputText)
        {
            // Any conversion failure yields 0. "12.5" and "abc" throw FormatException, and
            // "99999999999" overflows; all of these give 0. A null string also gives 0.
            int result = 0;
            try
            {
                result = Convert.ToInt32(inputText);
            }
            catch
            {
                result = 0;
            }
            return result;
        }
    }
}
