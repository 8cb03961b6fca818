/*
 * Exercises each public FendeLio call against the running economy server, using Await to get back
 * either the value or the server's status code and detail text. Every class in the collection
 * shares one fixture and so one FendeLio state. For that reason each test signs in or sets the
 * current user itself, and vault checks compare before-and-after values rather than fixed totals.
 */
using UnityEngine;
using Xunit;
using static AlmeRel.Unity.Tests.EconomyFixture;

namespace AlmeRel.Unity.Tests
{
    /// <summary>
    /// The FendeLio calls, as a game's code makes them, against the economy server stand-in.
    /// </summary>
    [Collection("FendeLio")]
    public class FendeLioApiTests
    {
        private readonly EconomyFixture economy;

        public FendeLioApiTests(EconomyFixture economy)
        {
            this.economy = economy;
        }

        [Fact]
        public void InitMakesFendeLioWithSettingsAndUnloadedVault_SecondCallOnlyWarns()
        {
            FendeLio made = UnityEngine.Object.FindObjectOfType<FendeLio>();
            Assert.NotNull(made.GetComponent<TapApiManager>());
            Assert.Equal(1, FendeLio.Settings.AppID);
            // An unloaded vault after Init holds -1 in both currencies, not 0, which tells it
            // apart from a loaded but empty vault.
            Assert.Equal(-1, economy.VaultAfterInit.PremiumCurrency);
            Assert.Equal(-1, economy.VaultAfterInit.EarnedCurrency);
            Assert.Equal(0, economy.ScoreAfterInit);

            ITapVault vault = FendeLio.CurrentVault;
            FendeLio.Init();
            // A second Init keeps the same vault object, so the state from the first call is left
            // in place.
            Assert.Same(vault, FendeLio.CurrentVault);
        }

        [Fact]
        public void LoginSetsCurrentUser_WrongPasswordGivesServersCodeAndDetail()
        {
            // The 401 and its text come from the server, unchanged, through the failure callback.
            var wrong = Await<ITapUser>((ok, fail) => FendeLio.Login("demouser", "wrong", ok, fail));
            Assert.Equal(401, wrong.Code);
            Assert.Equal("Invalid username or password", wrong.Message);

            ITapUser user = SignIn();
            Assert.Same(user, FendeLio.CurrentUser);
            Assert.Equal(1, user.UserID);
            Assert.Equal("demouser", user.UserName);
            Assert.True(FendeLio.IsLoggedIn);
        }

        [Fact]
        public void RenewTokenGivesNewToken_OldOneRefused()
        {
            ITapUser old = SignIn();
            ITapUser renewed = Await<ITapUser>((ok, fail) => FendeLio.RenewToken("demouser", "password", ok, fail)).Value;
            Assert.Same(renewed, FendeLio.CurrentUser);
            Assert.NotEqual(old.UserToken, renewed.UserToken);

            // Restoring the user from before the renewal makes the next call carry the old token,
            // which the server now refuses.
            FendeLio.SetCurrentUser(old);
            // GetVaultInfo already has the two-callback shape that Await takes, so it is passed as
            // a method group.
            Assert.Equal(401, Await<ITapVault>(FendeLio.GetVaultInfo).Code);
        }

        [Fact]
        public void GetVaultInfoKeepsThePlayersVaultForThisGame()
        {
            SignIn();
            ITapVault vault = Await<ITapVault>(FendeLio.GetVaultInfo).Value;
            Assert.Same(vault, FendeLio.CurrentVault);
            Assert.Equal(1, vault.UserID);
            Assert.Equal(1, vault.GameID);
            // Only non-negative totals are checked, because other tests in the shared process move
            // currency in this vault.
            Assert.True(vault.PremiumCurrency >= 0 && vault.EarnedCurrency >= 0);
        }

        [Fact]
        public void CheckoutAddsToVault_CountsExport_PostsExportRecord()
        {
            SignIn();
            ITapVault before = Await<ITapVault>(FendeLio.GetVaultInfo).Value;
            // The first argument goes to PremiumCurrency and the second to EarnedCurrency, so 2
            // and 20 raise them by those amounts and the export count by one.
            ITapVault after = Await<ITapVault>((ok, fail) => FendeLio.CheckoutCurrency(2, 20, ok, fail)).Value;
            Assert.Equal(before.PremiumCurrency + 2, after.PremiumCurrency);
            Assert.Equal(before.EarnedCurrency + 20, after.EarnedCurrency);
            Assert.Equal(before.DailyExportCount + 1, after.DailyExportCount);
            // The export record is found in the server's own output; RunUntil keeps frames running
            // until that line appears.
            RunUntil(() => economy.ServerSaid("POST /sdk/v1/standardcurrencyexportqueues/users/1/games/1 201"));

            // Two started together: the second reads what the first wrote, so neither is lost.
            ITapVault first = null;
            // This call has no failure callback and is not awaited, so both checkouts are
            // outstanding together; awaiting the second also runs frames for the first. For
            // example, with 40 earned, the first call sees 50 and the second sees 60.
            FendeLio.CheckoutCurrency(1, 10, vault => { first = vault; });
            ITapVault second = Await<ITapVault>((ok, fail) => FendeLio.CheckoutCurrency(1, 10, ok, fail)).Value;
            Assert.Equal(after.EarnedCurrency + 10, first.EarnedCurrency);
            Assert.Equal(after.EarnedCurrency + 20, second.EarnedCurrency);
            Assert.Equal(after.DailyExportCount + 2, second.DailyExportCount);
        }

        [Fact]
        public void CheckinTakesFromVault_CountsImport_OverDailyMaximumRefused()
        {
            SignIn();
            ITapVault before = Await<ITapVault>(FendeLio.GetVaultInfo).Value;
            // 101 premium is over the daily maximum, so the call is refused. The later -1 and -10
            // deltas are still measured from the vault read before it.
            var refused = Await<ITapVault>((ok, fail) => FendeLio.CheckinCurrency(101, 0, ok, fail));
            Assert.Equal(400, refused.Code);
            Assert.Equal("You have exceeded the daily limit", refused.Message);

            ITapVault after = Await<ITapVault>((ok, fail) => FendeLio.CheckinCurrency(1, 10, ok, fail)).Value;
            Assert.Equal(before.PremiumCurrency - 1, after.PremiumCurrency);
            Assert.Equal(before.EarnedCurrency - 10, after.EarnedCurrency);
            Assert.Equal(before.DailyImportCount + 1, after.DailyImportCount);
            RunUntil(() => economy.ServerSaid("POST /sdk/v1/standardcurrencyimportqueues/users/1/games/1 201"));
        }

        [Fact]
        public void CheckoutAndCheckinFailuresGiveServersDetail()
        {
            // UserID and name match the demo user, so only the token is unknown to the server.
            FendeLio.SetCurrentUser(new TapUser(1, "demouser", "unknown"));
            var refused = Await<ITapVault>((ok, fail) => FendeLio.CheckoutCurrency(1, 1, ok, fail));
            Assert.Equal(401, refused.Code);
            Assert.Equal("Invalid or missing token", refused.Message);

            // A player with no vault for this game: the vault read inside the move fails.
            Await<ITapUser>((ok, fail) => FendeLio.Login("newplayer", "secret", ok, fail));
            var noVault = Await<ITapVault>((ok, fail) => FendeLio.CheckoutCurrency(1, 1, ok, fail));
            Assert.Equal(404, noVault.Code);
            Assert.Equal("Vault not found", noVault.Message);
            Assert.Equal(404, Await<ITapVault>((ok, fail) => FendeLio.CheckinCurrency(1, 1, ok, fail)).Code);
        }

        [Fact]
        public void LogoutClearsCurrentUser()
        {
            SignIn();
            // Logout answers with a plain string, so Await takes string as the value type.
            Assert.Equal("Signed out successfully", Await<string>((ok, fail) => FendeLio.Logout("demouser", ok, fail)).Value);
            Assert.Null(FendeLio.CurrentUser);
            Assert.False(FendeLio.IsLoggedIn);
        }

        [Fact]
        public void GetIntFromTextGivesZeroForWhatIsNotANumber()
        {
            Assert.Equal(42, FendeLio.GetIntFromText("42"));
            // Text with anything besides the number gives 0, not the leading 4.
            Assert.Equal(0, FendeLio.GetIntFromText("4 gold"));
        }
    }
}
