/*
 * Carries the amounts of one currency move into the queue post, along with isSuccess, which is set
 * just before posting and records whether the vault update succeeded.
 */
using System;

namespace AlmeRel.Unity
{
    public class TapCurrentData
    {
        int _currentPremium;
        int _currentEarned;

        public TapCurrentData()
        {

        }

        public TapCurrentData(int _currentPremium, int _currentEarned)
        {
            this._currentPremium = _currentPremium;
            this._currentEarned = _currentEarned;
        }

        public int CurrentPremium
        {
            get { return _currentPremium; }
        }

        public int CurrentEarned
        {
            get { return _currentEarned; }
        }

        public Boolean isSuccess
        {
            get; set;
        }
    }
}
