namespace AlmeRel.Unity
{
    /// <summary>
    /// Game Score. You may create your own type of Game Score in your scene
    /// This class will help you do that. 
    /// </summary>
    public class TapGameScore : ITapGameScore
    {
        /// <summary>
        /// Plain holder of two counters. Any int, negative included, is stored as given.
        /// </summary>
        private int earned;
        private int premium;

        /// <summary>
        /// Initializes all game score values to zero
        /// </summary>
        public TapGameScore()
        {
            this.earned = 0;
            this.premium = 0;
        }

        /// <summary>
        /// Earned Currency Value
        /// </summary>
        public int Earned
        {
            get
            {
                return earned;
            }
            set
            {
                // No bounds or sync with the vault happen in these setters.
                earned = value;
            }
        }

        /// <summary>
        /// Premium Currency Value
        /// </summary>
        public int Premium
        {
            get
            {
                return premium;
            }
            set
            {
                premium = value;
            }
        }
    }
}
