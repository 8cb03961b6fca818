/*
 * Drives the economy demo screen. It has a login panel, a detail panel showing vault and in-game
 * balances with send and get buttons, an insufficient-balance panel with an automatic return
 * countdown, and a loading overlay with a spinning image. Start finds every widget by its
 * hierarchy path, replacing whatever the serialized fields held, and then wires each button to a
 * handler. Each handler validates input, shows the overlay and calls FendeLio with a success
 * callback and a failure callback. Success callbacks refresh the texts and hide the overlay, while
 * failure callbacks hide it and show the error code and message.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using AlmeRel.Unity;
using AlmeRel.Unity.UI;

namespace AlmeRel.Unity.UI
{
    public class TapUI : MonoBehaviour
    {
        /// <summary>
        /// Set by Send and Receive; their success callbacks read these same fields again to adjust
        /// the in-game score.
        /// </summary>
        private int inputPremium;
        private int inputEarned;
        /// <summary>
        /// Degrees per second; at 300 the spinner completes a full turn in 360 / 300 = 1.2 seconds.
        /// </summary>
        private float loadingRotSpeed = 300;
        /// <summary>
        /// Countdown length in seconds. The first text shown reads 29, because CountDown decrements
        /// before it writes.
        /// </summary>
        private int returnTime = 30;
        private bool isLoading;
        private float loadingRotAngle;
        /// <summary>
        /// Cleared by ReturnToTapDetail; CountDown checks it on every loop and again before its own
        /// final return.
        /// </summary>
        private bool isCountDown;
        /// <summary>
        /// These are serialized, yet Start reassigns every one through a Find lookup, so inspector
        /// assignments are overwritten.
        /// </summary>
        [SerializeField] private Button btnSignin, btnRegister, btnLogout, btnSend, btnReturnToGame, btnGet;
        [SerializeField] private InputField ipfUsername, ipfPassword, ipfGold, ipfGem;
        [SerializeField] private Text txtResponseLoginUI, txtResponseErrorTapDetail, txtResponseInVaultGold, txtResponseInVaultGem, txtResponseInGameGold, txtResponseInGameGem, txtResponseReturnTime;
        [SerializeField] private GameObject panelLogin, panelTapDetail, panelInsufficient, blackOverlay, loadingImg, gemsHeading;

        public string username = "demouser";
        public string password = "password";


        void Start()
        {
            // Paths are relative to this object's transform. If a child is renamed, Find returns
            // null and .gameObject throws, which stops Start before any listeners are added.
            panelLogin = transform.Find("Canvas (Tap-Project)/Display-Adjust/Panel-Login").gameObject;
            panelTapDetail = transform.Find("Canvas (Tap-Project)/Display-Adjust/Panel-TapDetail").gameObject;
            panelInsufficient = transform.Find("Canvas (Tap-Project)/Display-Adjust/Panel-InSufficient").gameObject;
            blackOverlay = transform.Find("Canvas (Tap-Project)/Display-Adjust/Black-Overlay").gameObject;

            loadingImg = blackOverlay.transform.Find("loading").gameObject;

            //input fields
            ipfUsername = panelLogin.transform.Find("InputField-Username").GetComponent<InputField>();
            ipfPassword = panelLogin.transform.Find("InputField-Password").GetComponent<InputField>();
            ipfGold = panelTapDetail.transform.Find("Display-Bottom/Panel-Request/InputFields/InputField-Gold").GetComponent<InputField>();
            ipfGem = panelTapDetail.transform.Find("Display-Bottom/Panel-Request/InputFields/InputField-Gem").GetComponent<InputField>();

            //buttons
            btnSignin = panelLogin.transform.Find("Button-Login").GetComponent<Button>();
            btnRegister = panelLogin.transform.Find("Button-Register").GetComponent<Button>();
            btnLogout = panelTapDetail.transform.Find("Button-Logout").GetComponent<Button>();
            btnSend = panelTapDetail.transform.Find("Display-Bottom/Panel-Request/Button-Send").GetComponent<Button>();
            btnReturnToGame = panelInsufficient.transform.Find("Panel-Return/Button-Return").GetComponent<Button>();
            btnGet = panelTapDetail.transform.Find("Display-Bottom/Panel-Request/Button-Get").GetComponent<Button>();
            // The path must match the scene object's name exactly as spelled, "Gems-Heaading".
            gemsHeading = panelTapDetail.transform.Find("Display-Heading/Gems-Heaading").gameObject;

            //login panel
            txtResponseLoginUI = panelLogin.transform.Find("Text-Response").GetComponent<Text>();

            //tap detail panel
            txtResponseErrorTapDetail = panelTapDetail.transform.Find("Text").GetComponent<Text>();
            txtResponseInVaultGold = panelTapDetail.transform.Find("Display-Body/Text-TapVault-Gold-Response").GetComponent<Text>();
            txtResponseInVaultGem = panelTapDetail.transform.Find("Display-Body/Text-TapVault-Gem-Response").GetComponent<Text>();
            txtResponseInGameGold = panelTapDetail.transform.Find("Display-Body/Text-InGame-Gold-Response").GetComponent<Text>();
            txtResponseInGameGem = panelTapDetail.transform.Find("Display-Body/Text-InGame-Gem-Response").GetComponent<Text>();

            //insufficient balance panel
            txtResponseReturnTime = panelInsufficient.transform.Find("Panel-Return/Text-Response").GetComponent<Text>();

            //button action init
            btnLogout.onClick.AddListener(delegate {
                Logout();
            });

            btnSignin.onClick.AddListener(delegate {
                Login();
            });

            btnRegister.onClick.AddListener(delegate {
                Register();
            });

            btnSend.onClick.AddListener(delegate {
                Send();
            });

            btnReturnToGame.onClick.AddListener(delegate {
                ReturnToTapDetail();
            });

            btnGet.onClick.AddListener(delegate {
                Receive();
            });

            // Must run after the lookups, because it toggles widgets found above. The setting is
            // read only here, so a later change to PremiumEnabled does not update the screen.
            ValidatePremiumUI();

        }

        void Update()
        {

            if (isLoading)
            {
                // The angle only grows while loading and is kept between uses, so the spinner
                // resumes where it stopped. It is negated before being applied as the z rotation.
                loadingRotAngle += loadingRotSpeed * Time.deltaTime;
                loadingImg.transform.localRotation = Quaternion.Euler(0, 0, -loadingRotAngle);
            }

        }

        /// <summary>
        /// for logging into the tap economy
        /// </summary>
        private void Login()
        {
            // Cleared first so the previous response does not stay visible during this attempt.
            txtResponseLoginUI.text = string.Empty;
            // Username is checked before password, so with both empty only the username prompt
            // appears.
            if (string.IsNullOrEmpty(ipfUsername.text)){
                txtResponseLoginUI.text = "Please enter username";
                return;
            }

            if (string.IsNullOrEmpty(ipfPassword.text))
            {
                txtResponseLoginUI.text = "Please enter password";
                return;
            }

            // The overlay stays up until one of the two callbacks below hides it.
            EnableLoading();
            //performs login
            FendeLio.Login(ipfUsername.text, ipfPassword.text, delegate (ITapUser response) {
                //successful login callback
                txtResponseLoginUI.text = "Email: " + "\n" + "Username: " + response.UserName + "\nUser Token: " + response.UserToken;
                // The detail panel is switched on before InitialUpdateFields starts the vault
                // fetch, whose callback fills that panel's texts.
                EnableTapDetail();
                ClearTapInputFields();
                ClearLoginFields();
                InitialUpdateFields();

                DisableLoading();
                ClearErrorMessage();
            }, delegate (int code, string errMsg) {
                //failed login callback
                DisableLoading();
                // Login fields are cleared only on success, so after a failure the typed username
                // and password remain for a retry.
                txtResponseLoginUI.text = "Error: " + code + " " + errMsg;
            });
        }

        /// <summary>
        /// Navigates to registration page
        /// </summary>
        private void Register()
        {
            // No request is sent and no loading overlay is shown; the site simply opens in the
            // browser.
            Application.OpenURL(TapVariables.URLCreateAccount);
        }

        /// <summary>
        /// Logs a user out
        /// </summary>
        private void Logout()
        {
            EnableLoading();
            // The overlay stays until either OnLogoutCompleted or OnLogoutFailure hides it.
            FendeLio.Logout(FendeLio.CurrentUser.UserName, OnLogoutCompleted, OnLogoutFailure);
        }

        /// <summary>
        /// The message is not shown. Back on the login panel, the gold and gem fields are emptied.
        /// </summary>
        private void OnLogoutCompleted(string message)
        {
            EnableTapLogin();
            ClearTapInputFields();
            DisableLoading();
        }

        /// <summary>
        /// The screen stays on the detail panel, and the error appears in that panel's text.
        /// </summary>
        private void OnLogoutFailure(int errorCode, string message)
        {
            DisableLoading();
            txtResponseErrorTapDetail.text = "Error: " + errorCode + " " + message;
        }

        private void InitialUpdateFields()
        {
            // On failure the error is only logged to the console, and the balance texts keep
            // whatever they held before.
            FendeLio.GetVaultInfo(UpdateVaultFields, OnGetVaultFailure);
        }

        private void UpdateVaultFields(ITapVault vault)
        {
            txtResponseInVaultGold.text = vault.EarnedCurrency.ToString();
            txtResponseInVaultGem.text = vault.PremiumCurrency.ToString();
            // In-game values come from FendeLio.GameScore rather than the vault, so both columns
            // refresh together here.
            UpdateInGameCurrency();
        }


        private void OnGetVaultFailure(int errorCode, string message)
        {
            Debug.LogError("Error: " + errorCode + " " + message);
        }

        private void UpdateInGameCurrency()
        {
            txtResponseInGameGem.text = FendeLio.GameScore.Premium.ToString();
            txtResponseInGameGold.text = FendeLio.GameScore.Earned.ToString();
        }

        /// <summary>
        /// Send from in-game to Tap Vault
        /// </summary>
        private void Send()
        {
            inputPremium = FendeLio.GetIntFromText(ipfGem.text);
            inputEarned = FendeLio.GetIntFromText(ipfGold.text);

            // The balance test comes first, and either currency falling short is enough. For
            // example, asking for 50 gold with 30 in game opens the insufficient panel even when
            // the gem amount is 0.
            if (FendeLio.GameScore.Premium < inputPremium || FendeLio.GameScore.Earned < inputEarned)
            {
                EnableInsufficientPanel();
                //insufficient balance
                isCountDown = true;
                // Started by name so that ReturnToTapDetail can stop it with the same string.
                // Unity's StopCoroutine(string) only stops coroutines that were started by name.
                StartCoroutine("CountDown", returnTime);
            } else
            {
                // Reached only when the balance is sufficient. The request is rejected only when
                // both amounts are 0 or less; for example, gem 0 with gold 10 goes on to send 10
                // gold.
                if (inputPremium <= 0 && inputEarned <= 0)
                {
                    txtResponseErrorTapDetail.text = "Invalid Entry";
                } else
                {
                    EnableLoading();
                    CheckoutCurrency(inputPremium, inputEarned);
                    // Runs right after the request call, so any earlier message is cleared; the
                    // failure callback can still write a new one.
                    ClearErrorMessage();
                }
            }
        }

        private void CheckoutCurrency(int _premiumCurrency, int _earnedCurrency)
        {
            FendeLio.CheckoutCurrency(_premiumCurrency, _earnedCurrency, CheckoutCurrencySuccess, CheckoutCurrencyFailure);
        }

        /// <summary>
        /// Vault texts take the server's returned values, but the in-game score is recomputed
        /// locally from the stored amounts. For example, 100 premium in game minus 30 sent leaves
        /// 70.
        /// </summary>
        private void CheckoutCurrencySuccess(ITapVault vault)
        {
            //updates vault UI
            txtResponseInVaultGem.text = vault.PremiumCurrency.ToString();

            //updates in-game UI
            FendeLio.GameScore.Premium = FendeLio.GameScore.Premium - inputPremium;

            txtResponseInVaultGold.text = vault.EarnedCurrency.ToString();

            FendeLio.GameScore.Earned = FendeLio.GameScore.Earned - inputEarned;

            txtResponseInGameGold.text = FendeLio.GameScore.Earned.ToString();
            txtResponseInGameGem.text = FendeLio.GameScore.Premium.ToString();

            ClearTapInputFields();
            ClearErrorMessage();
            // The overlay is hidden last, after every text and field has been updated.
            DisableLoading();

        }

        private void CheckoutCurrencyFailure(int errorCode, string message)
        {
            DisableLoading();
            txtResponseErrorTapDetail.text = "Error: " + errorCode + " " + message;
        }

        /// <summary>
        /// Get from Tap Vault to in-game
        /// </summary>
        private void Receive()
        {
            inputPremium = FendeLio.GetIntFromText(ipfGem.text);
            inputEarned = FendeLio.GetIntFromText(ipfGold.text);

            // Checks against FendeLio.CurrentVault rather than the displayed texts; this class
            // never assigns that vault.
            if (FendeLio.CurrentVault.PremiumCurrency < inputPremium || FendeLio.CurrentVault.EarnedCurrency < inputEarned)
            {
                EnableInsufficientPanel();
                //insufficient balance
                isCountDown = true;
                StartCoroutine("CountDown", returnTime);
            } else
            {
                if (inputPremium <= 0 && inputEarned <= 0)
                {
                    txtResponseErrorTapDetail.text = "Invalid Entry";
                } else
                {
                    EnableLoading();
                    CheckinCurrency(inputPremium, inputEarned);
                    ClearErrorMessage();
                }
            }
        }

        private void CheckinCurrency(int _premiumCurrency, int _earnedCurrency)
        {
            FendeLio.CheckinCurrency(_premiumCurrency, _earnedCurrency, CheckinCurrencySuccess, CheckinCurrencyFailure);
        }

        /// <summary>
        /// Mirrors the checkout callback but adds instead of subtracting: 70 in game plus 20
        /// received gives 90.
        /// </summary>
        private void CheckinCurrencySuccess(ITapVault vault)
        {
            //updates vault UI
            txtResponseInVaultGem.text = vault.PremiumCurrency.ToString();

            //updates in-game UI
            FendeLio.GameScore.Premium = FendeLio.GameScore.Premium + inputPremium;

            txtResponseInVaultGold.text = vault.EarnedCurrency.ToString();

            FendeLio.GameScore.Earned = FendeLio.GameScore.Earned + inputEarned;

            txtResponseInGameGold.text = FendeLio.GameScore.Earned.ToString();
            txtResponseInGameGem.text = FendeLio.GameScore.Premium.ToString();

            ClearTapInputFields();
            ClearErrorMessage();
            DisableLoading();

        }

        private void CheckinCurrencyFailure(int errorCode, string message)
        {
            DisableLoading();
            txtResponseErrorTapDetail.text = "Error: " + errorCode + " " + message;
        }

        /// <summary>
        /// Reached both from the Return button and from CountDown once its time runs out.
        /// </summary>
        private void ReturnToTapDetail()
        {
            // Stopped here, so that a countdown still waiting out its second does not run on
            // beside the next one.
            isCountDown = false;
            StopCoroutine("CountDown");
            DisableInsufficientPanel();
            // Empties the amounts that were too high, so they are not left in the fields.
            ClearTapInputFields();
            ClearErrorMessage();
        }

        private void EnableTapDetail()
        {
            panelLogin.SetActive(false);
            panelTapDetail.SetActive(true);
        }

        private void EnableTapLogin()
        {
            panelLogin.SetActive(true);
            panelTapDetail.SetActive(false);
        }

        private void ClearErrorMessage()
        {
            txtResponseErrorTapDetail.text = string.Empty;
        }

        /// <summary>
        /// The detail panel is hidden while this panel shows; DisableInsufficientPanel reverses
        /// both switches.
        /// </summary>
        private void EnableInsufficientPanel()
        {
            panelInsufficient.SetActive(true);
            panelTapDetail.SetActive(false);
        }

        private void DisableInsufficientPanel()
        {
            panelTapDetail.SetActive(true);
            panelInsufficient.SetActive(false);
        }

        private void ClearTapInputFields()
        {
            ipfGem.text = null;
            ipfGold.text = null;
        }

        private void ClearLoginFields()
        {
            ipfUsername.text = null;
            ipfPassword.text = null;

            txtResponseLoginUI.text = null;
        }

        private void EnableLoading()
        {
            // The flag drives the spinner in Update, and the overlay is a separate object, so the
            // two are always switched together.
            isLoading = true;
            blackOverlay.SetActive(true);
        }

        private void DisableLoading()
        {
            isLoading = false;
            blackOverlay.SetActive(false);
        }

        /// <summary>
        /// Decrements before each one-second wait, so starting at 30 the text counts from 29 down
        /// to 0 over about 30 seconds. If the countdown was not cancelled by then, it returns to
        /// the detail panel.
        /// </summary>
        IEnumerator CountDown(int time)
        {
            // Because the flag is rechecked every second, clearing it ends the loop at the next
            // pass.
            while (time > 0 && isCountDown)
            {
                time--;
                txtResponseReturnTime.text = "returning in " + time + " sec.";
                yield return new WaitForSeconds(1);
            }

            //after coundown go back
            if (isCountDown == true)
            {
                ReturnToTapDetail();
            }
        }

        private void ValidatePremiumUI()
        {
            // When premium is off, this hides the gem input, both gem balance texts and the gems
            // heading; the gold widgets are left as they are.
            bool premium = FendeLio.Settings.PremiumEnabled;
            ipfGem.gameObject.SetActive(premium);
            txtResponseInGameGem.gameObject.SetActive(premium);
            txtResponseInVaultGem.gameObject.SetActive(premium);
            gemsHeading.gameObject.SetActive(premium);
        }
    }
}
