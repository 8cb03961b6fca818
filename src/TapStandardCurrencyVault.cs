/*
 * Carries a standard currency vault's per-game limits: daily import and export counts, plus daily
 * caps on premium and earned currency imports. Values are set only through a constructor and
 * exposed through getters with no setters, so an instance does not change after creation. The
 * parameterless constructor builds a placeholder whose numeric fields are all -1, a value distinct
 * from a real zero limit. Its type tag defaults to "standard_currency_vault".
 */
namespace AlmeRel.Unity
{
    /// <summary>
    /// Read-only view: consumers can read the limits but get no members to alter them.
    /// </summary>
    public interface ITapStandardCurrencyVault
    {
        string TapType { get; }
        int StandardCurrencyVaultId { get; }
        int GameId { get; }
        int DailyImportCountMax { get; }
        int DailyExportCountMax { get; }
        int DailyPremiumCurrencyImportMax { get; }
        int DailyEarnedCurrencyImportMax { get; }
    }

    public class TapStandardCurrencyVault : ITapStandardCurrencyVault
    {
        private string _tapType;
        private int _standardCurrencyVaultId;
        private int _gameId;
        private int _dailyImportCountMax;
        private int _dailyExportCountMax;
        private int _dailyPremiumCurrencyImportMax;
        private int _dailyEarnedCurrencyImportMax;

        public TapStandardCurrencyVault()
        {
            _tapType = "standard_currency_vault";
            _standardCurrencyVaultId = -1;
            _gameId = -1;
            _dailyImportCountMax = -1;
            _dailyExportCountMax = -1;
            _dailyPremiumCurrencyImportMax = -1;
            _dailyEarnedCurrencyImportMax = -1;
        }

        /// <summary>
        /// Most parameter names match their fields exactly, so this. is what reaches the field.
        /// Without it, the parameter would be assigned to itself and the field would keep its
        /// default. The vault id parameter differs from its field only in the case of "ID".
        /// </summary>
        public TapStandardCurrencyVault(string _tapType, int _standardCurrencyVaultID, int _gameID, int _dailyImportCountMax, int _dailyExportCountMax, int _dailyPremiumCurrencyImportMax, int _dailyEarnedCurrencyImportMax)
        {
            this._tapType = _tapType;
            this._standardCurrencyVaultId = _standardCurrencyVaultID;
            this._gameId = _gameID;
            this._dailyImportCountMax = _dailyImportCountMax;
            this._dailyExportCountMax = _dailyExportCountMax;
            this._dailyPremiumCurrencyImportMax = _dailyPremiumCurrencyImportMax;
            this._dailyEarnedCurrencyImportMax = _dailyEarnedCurrencyImportMax;
        }

        /// <summary>
        /// Returns whatever tag the caller passed; the two-argument-free constructor is the only
        /// place the default tag is set.
        /// </summary>
        public string TapType
        {
            get { return _tapType; }
        }

        public int StandardCurrencyVaultId
        {
            get { return _standardCurrencyVaultId; }
        }

        public int GameId
        {
            get { return _gameId; }
        }

        public int DailyImportCountMax
        {
            get { return _dailyImportCountMax; }
        }

        public int DailyExportCountMax
        {
            get { return _dailyExportCountMax; }
        }

        public int DailyPremiumCurrencyImportMax
        {
            get { return _dailyPremiumCurrencyImportMax; }
        }

        public int DailyEarnedCurrencyImportMax
        {
            get { return _dailyEarnedCurrencyImportMax; }
        }
    }

}
