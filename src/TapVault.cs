/*
 * Snapshot of one user's vault for a game: its type tag, ids, premium and earned balances, and
 * daily import and export counts. All values are fixed at construction and exposed through getters
 * only. The parameterless constructor yields a placeholder tagged "vault" with every number set to
 * -1. TapUI displays EarnedCurrency and PremiumCurrency from the vaults handed back by the fetch,
 * check-in and check-out callbacks. It also compares FendeLio.CurrentVault's balances with the
 * requested amounts before a receive.
 */
namespace AlmeRel.Unity {
    public interface ITapVault
    {
        string TapType { get; }
        int VaultID { get; }
        int UserID { get; }
        int PremiumCurrency { get; }
        int GameID { get; }
        int EarnedCurrency { get; }
        int DailyImportCount { get; }
        int DailyExportCount { get; }
    }

    public class TapVault : ITapVault
    {
        private string _type;
        private int _vaultID;
        private int _userID;
        private int _premiumCurrency;
        private int _gameID;
        private int _earnedCurrency;
        private int _dailyImportCount;
        private int _dailyExportCount;

        /// <summary>
        /// If a placeholder like this were compared as TapUI.Receive does, even a request of 0
        /// would count as insufficient, because -1 &lt; 0.
        /// </summary>
        public TapVault()
        {
            _type = "vault";
            _vaultID = -1;
            _userID = -1;
            _premiumCurrency = -1;
            _gameID = -1;
            _earnedCurrency = -1;
            _dailyImportCount = -1;
            _dailyExportCount = -1;
        }

        /// <summary>
        /// Arguments follow the field order, with premium before game id and earned after it. Since
        /// all of them are ints, swapping two positional arguments compiles without complaint.
        /// </summary>
        public TapVault(string _type, int _vaultID, int _userID, int _premiumCurrency, int _gameID, int _earnedCurrency, int _dailyImportCount, int _dailyExportCount)
        {
            this._type = _type;
            this._vaultID = _vaultID;
            this._userID = _userID;
            this._premiumCurrency = _premiumCurrency;
            this._gameID = _gameID;
            this._earnedCurrency = _earnedCurrency;
            this._dailyImportCount = _dailyImportCount;
            this._dailyExportCount = _dailyExportCount;
        }

        public string TapType
        {
            get { return _type; }
        }

        public int VaultID
        {
            get { return _vaultID; }
        }

        public int UserID
        {
            get { return _userID; }
        }

        public int PremiumCurrency
        {
            get { return _premiumCurrency; }
        }

        public int GameID
        {
            get { return _gameID; }
        }

        public int EarnedCurrency
        {
            get { return _earnedCurrency; }
        }

        public int DailyImportCount
        {
            get { return _dailyImportCount; }
        }

        public int DailyExportCount
        {
            get { return _dailyExportCount; }
        }
    }
}
