namespace Puzzle_Pandemonium
{
    /// <summary>
    /// The settings that OptionsMenuScreen edits and GameplayScreen reads when a round is made.
    /// Each starts inside the range that the options menu wraps over.
    /// </summary>
    static class GameOptions
    {
        public static int numberOfPlayers = 2;
        /// <summary>
        /// 1 is Human-AI, of the two-player group.
        /// </summary>
        public static int playerType = 1;
        public static int currentMusic = 0;
        public static int currentTaunt = 2;
        public static int level = 1;
        public static int backgroundtype = 0;
        public static float volume = 1.0f;
        public static float soundvolume = 1.0f;
        public static float tauntvolume = 1.0f;
    }
}
