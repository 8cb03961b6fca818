/*
 * Drives the TapUI panel the way a player does, through the UnityEngine.UI components: Type sets
 * an InputField's text, Click runs a Button's listeners, and Shows and TextOf read a child's
 * active flag and its Text. Every lookup goes through Find, which calls EnableLoginUI and runs one
 * frame first, so the panel exists and is active before a path under Canvas
 * (Tap-Project)/Display-Adjust is resolved. Because FendeLio's state is shared with the other
 * tests, ShowSignIn and ShowDetail first bring the panel to a known page. Settle then runs frames
 * until no request is in flight before a result is read.
 */
using System;
using System.IO;
using System.Reflection;
using AlmeRel.Unity.Settings;
using AlmeRel.Unity.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static AlmeRel.Unity.Tests.EconomyFixture;

namespace AlmeRel.Unity.Tests
{
    /// <summary>
    /// The TapUI panel that FendeLio.EnableLoginUI opens, used as a player does: typing and clicking.
    /// </summary>
    [Collection("FendeLio")]
    public class TapUITests
    {
        private const string Gold = "Panel-TapDetail/Display-Bottom/Panel-Request/InputFields/InputField-Gold";
        private const string Gem = "Panel-TapDetail/Display-Bottom/Panel-Request/InputFields/InputField-Gem";
        private const string DetailText = "Panel-TapDetail/Text";

        private static Transform Find(string path)
        {
            // EnableLoginUI runs on every lookup; the first test below shows that a repeat call
            // reuses the same panel instead of adding another.
            FendeLio.EnableLoginUI();
            FrameLoop.RunFrame(0.02f);
            return UnityEngine.Object.FindObjectOfType<TapUI>().transform.Find("Canvas (Tap-Project)/Display-Adjust/" + path);
        }

        private static bool Shows(string path)
        {
            return Find(path).gameObject.activeSelf;
        }

        private static string TextOf(string path)
        {
            return Find(path).GetComponent<Text>().text;
        }

        private static void Type(string path, string text)
        {
            Find(path).GetComponent<InputField>().text = text;
        }

        private static void Click(string path)
        {
            Find(path).GetComponent<Button>().onClick.Invoke();
        }

        private static void Settle()
        {
            // This waits on FrameLoop's in-flight flag rather than on a change in the UI, and it
            // fails through RunUntil after about 15 seconds.
            RunUntil(() => !FrameLoop.IsRequestInFlight);
        }

        private static void ShowSignIn()
        {
            // When the sign-in page is hidden, the detail page is taken to be showing. Logging out
            // from it needs a signed-in user, so one is signed in through the API when FendeLio
            // has none.
            if (!Shows("Panel-Login"))
            {
                if (!FendeLio.IsLoggedIn)
                {
                    SignIn();
                }
                Click("Panel-TapDetail/Button-Logout");
                Settle();
            }
        }

        private static void TypeSignIn(string username, string password)
        {
            ShowSignIn();
            Type("Panel-Login/InputField-Username", username);
            Type("Panel-Login/InputField-Password", password);
            // Nothing is settled here, so callers can look at the spinner while the request is
            // still out.
            Click("Panel-Login/Button-Login");
        }

        private static void ShowDetail()
        {
            TypeSignIn("demouser", "password");
            Settle();
        }

        [Fact]
        public void EnableLoginUIShowsThePanel_SecondCallShowsTheSameOne()
        {
            Find("Panel-Login");
            TapUI panel = UnityEngine.Object.FindObjectOfType<TapUI>();
            Assert.Equal("TapUI", panel.gameObject.name);
            Assert.True(FendeLio.IsTapUIActive);

            panel.gameObject.SetActive(false);
            Assert.False(FendeLio.IsTapUIActive);
            FendeLio.EnableLoginUI();
            Assert.True(FendeLio.IsTapUIActive);
            Assert.Same(panel, UnityEngine.Object.FindObjectOfType<TapUI>());
        }

        [Fact]
        public void EmptyUsernameOrPasswordRefusedAndNothingSent()
        {
            ShowSignIn();
            // The InputField stores null as an empty string, so this takes the empty-username
            // path.
            Type("Panel-Login/InputField-Username", null);
            Type("Panel-Login/InputField-Password", "password");
            Click("Panel-Login/Button-Login");
            Assert.Equal("Please enter username", TextOf("Panel-Login/Text-Response"));
            Assert.False(FrameLoop.IsRequestInFlight);

            Type("Panel-Login/InputField-Username", "demouser");
            Type("Panel-Login/InputField-Password", string.Empty);
            Click("Panel-Login/Button-Login");
            Assert.Equal("Please enter password", TextOf("Panel-Login/Text-Response"));
            // Both refusals are made inside the panel: no request goes out, and the overlay stays
            // hidden.
            Assert.False(FrameLoop.IsRequestInFlight);
            Assert.False(Shows("Black-Overlay"));
        }

        [Fact]
        public void WrongPasswordShowsServersError()
        {
            TypeSignIn("demouser", "wrong");
            Settle();
            Assert.Equal("Error: 401 Invalid username or password", TextOf("Panel-Login/Text-Response"));
            Assert.True(Shows("Panel-Login"));
        }

        [Fact]
        public void SignInShowsSpinnerWhileOut_ThenDetailWithTotals()
        {
            TypeSignIn("demouser", "password");
            Assert.True(Shows("Black-Overlay"));
            // Only the z part of the rotation quaternion is compared. A 0.1-second frame must
            // change it, which shows the spinner turns with frame time.
            float angle = Find("Black-Overlay/loading").localRotation.z;
            FrameLoop.RunFrame(0.1f);
            Assert.NotEqual(angle, Find("Black-Overlay/loading").localRotation.z);

            Settle();
            Assert.False(Shows("Black-Overlay"));
            Assert.False(Shows("Panel-Login"));
            Assert.True(Shows("Panel-TapDetail"));
            // Gold fields show the earned currency and gem fields the premium currency, for both
            // the vault and the game.
            Assert.Equal(FendeLio.CurrentVault.EarnedCurrency.ToString(), TextOf("Panel-TapDetail/Display-Body/Text-TapVault-Gold-Response"));
            Assert.Equal(FendeLio.CurrentVault.PremiumCurrency.ToString(), TextOf("Panel-TapDetail/Display-Body/Text-TapVault-Gem-Response"));
            Assert.Equal(FendeLio.GameScore.Earned.ToString(), TextOf("Panel-TapDetail/Display-Body/Text-InGame-Gold-Response"));
            Assert.Equal(FendeLio.GameScore.Premium.ToString(), TextOf("Panel-TapDetail/Display-Body/Text-InGame-Gem-Response"));
        }

        [Fact]
        public void GetMovesFromVaultToGame()
        {
            ShowDetail();
            int vaultGold = FendeLio.CurrentVault.EarnedCurrency;
            int gameGem = FendeLio.GameScore.Premium;
            // Get moves amounts from the vault into the game. For example, vault gold of 300 drops
            // to 200, and the game's gems rise by 5.
            Type(Gold, "100");
            Type(Gem, "5");
            Click("Panel-TapDetail/Display-Bottom/Panel-Request/Button-Get");
            Settle();
            Assert.Equal((vaultGold - 100).ToString(), TextOf("Panel-TapDetail/Display-Body/Text-TapVault-Gold-Response"));
            Assert.Equal((gameGem + 5).ToString(), TextOf("Panel-TapDetail/Display-Body/Text-InGame-Gem-Response"));
        }

        [Fact]
        public void SendMovesFromGameToVault()
        {
            ShowDetail();
            // Send needs game gold to give, so 10 is added first; the insufficient-panel test
            // shows that a larger amount than the game holds is refused.
            FendeLio.GameScore.Earned += 10;
            int vaultGem = FendeLio.CurrentVault.PremiumCurrency;
            int gameGold = FendeLio.GameScore.Earned;
            Type(Gold, "10");
            Click("Panel-TapDetail/Display-Bottom/Panel-Request/Button-Send");
            Settle();
            // No gem amount was typed, so vault gems stay the same. Vault gold is checked against
            // FendeLio's own vault because the server's new total is not predicted here.
            Assert.Equal(vaultGem.ToString(), TextOf("Panel-TapDetail/Display-Body/Text-TapVault-Gem-Response"));
            Assert.Equal((gameGold - 10).ToString(), TextOf("Panel-TapDetail/Display-Body/Text-InGame-Gold-Response"));
            Assert.Equal(FendeLio.CurrentVault.EarnedCurrency.ToString(), TextOf("Panel-TapDetail/Display-Body/Text-TapVault-Gold-Response"));
        }

        [Fact]
        public void EmptyAmountsGiveInvalidEntry()
        {
            ShowDetail();
            Click("Panel-TapDetail/Display-Bottom/Panel-Request/Button-Send");
            Assert.Equal("Invalid Entry", TextOf(DetailText));

            // The message is cleared first, so the next assert holds only if Get writes it again.
            Find(DetailText).GetComponent<Text>().text = null;
            Click("Panel-TapDetail/Display-Bottom/Panel-Request/Button-Get");
            Assert.Equal("Invalid Entry", TextOf(DetailText));
            Assert.False(FrameLoop.IsRequestInFlight);
        }

        [Fact]
        public void InsufficientPanelReturnsAfter30Seconds_OrAtOnceOnReturn()
        {
            ShowDetail();
            // This asks for one more than the game holds, so Send cannot cover it.
            Type(Gold, (FendeLio.GameScore.Earned + 1).ToString());
            Click("Panel-TapDetail/Display-Bottom/Panel-Request/Button-Send");
            Assert.True(Shows("Panel-InSufficient"));
            // The countdown reads 29 right after the click. Twenty-nine one-second frames leave
            // the panel open, and the thirtieth closes it.
            Assert.Equal("returning in 29 sec.", TextOf("Panel-InSufficient/Panel-Return/Text-Response"));
            for (int second = 0; second < 29; second++)
            {
                FrameLoop.RunFrame(1);
            }
            Assert.True(Shows("Panel-InSufficient"));
            FrameLoop.RunFrame(1);
            Assert.False(Shows("Panel-InSufficient"));
            Assert.True(Shows("Panel-TapDetail"));

            // Get is checked against the vault's premium total, asking for one more than it.
            Type(Gem, (FendeLio.CurrentVault.PremiumCurrency + 1).ToString());
            Click("Panel-TapDetail/Display-Bottom/Panel-Request/Button-Get");
            Assert.True(Shows("Panel-InSufficient"));
            // Return closes the panel at once, without waiting for the countdown.
            Click("Panel-InSufficient/Panel-Return/Button-Return");
            Assert.False(Shows("Panel-InSufficient"));
            Assert.True(Shows("Panel-TapDetail"));
        }

        [Fact]
        public void RegisterOpensTheAccountPage()
        {
            ShowSignIn();
            // The page opening is seen through console output. Console.Out is swapped for a
            // StringWriter, and finally restores it even if the click throws.
            TextWriter console = Console.Out;
            StringWriter opened = new StringWriter();
            Console.SetOut(opened);
            try
            {
                Click("Panel-Login/Button-Register");
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains(TapVariables.URLCreateAccount, opened.ToString());
        }

        [Fact]
        public void LogoutReturnsToSignIn_ForWhoeverSignedIn()
        {
            // A player other than the demo user, so the logout isn't tied to one account.
            TypeSignIn("newplayer", "secret");
            Settle();
            Click("Panel-TapDetail/Button-Logout");
            Settle();
            Assert.True(Shows("Panel-Login"));
            Assert.False(Shows("Panel-TapDetail"));
            Assert.False(FendeLio.IsLoggedIn);
        }

        [Fact]
        public void PremiumOffHidesGemFieldTotalsAndHeading()
        {
            // What a developer does in the settings asset's inspector.
            FieldInfo premium = typeof(TapSettings).GetField("premiumEnabled", BindingFlags.Instance | BindingFlags.NonPublic);
            premium.SetValue(FendeLio.Settings, false);
            // A fresh copy of the TapUI prefab is used instead of the shared panel, its TapUI is
            // added by hand, and one frame runs before the checks.
            GameObject panel = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TapUI"));
            try
            {
                panel.AddComponent<TapUI>();
                FrameLoop.RunFrame(0.02f);
                Transform detail = panel.transform.Find("Canvas (Tap-Project)/Display-Adjust/Panel-TapDetail");
                Assert.False(detail.Find("Display-Bottom/Panel-Request/InputFields/InputField-Gem").gameObject.activeSelf);
                Assert.False(detail.Find("Display-Body/Text-TapVault-Gem-Response").gameObject.activeSelf);
                Assert.False(detail.Find("Display-Body/Text-InGame-Gem-Response").gameObject.activeSelf);
                Assert.False(detail.Find("Display-Heading/Gems-Heaading").gameObject.activeSelf);
                Assert.True(detail.Find("Display-Body/Text-InGame-Gold-Response").gameObject.activeSelf);
            }
            finally
            {
                // Deactivating the copy keeps it from being mistaken for the shared panel that
                // Find looks up by type.
                panel.SetActive(false);
                premium.SetValue(FendeLio.Settings, true);
            }
        }
    }
}
