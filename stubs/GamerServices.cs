// Stand-in for the console's sign-in and marketplace services (not rebuilt). The game is
// always in trial mode, unpaid; only a test's own call to SetTrialMode changes that. Nobody
// signs in, and the guide never opens.
namespace Microsoft.Xna.Framework.GamerServices
{
    public static class Guide
    {
        public static bool IsTrialMode { get; private set; } = true;

        public static bool IsVisible { get; private set; }

        /// <summary>
        /// For tests alone: nothing in the game calls it.
        /// </summary>
        internal static void SetTrialMode(bool trialMode)
        {
            IsTrialMode = trialMode;
        }

        /// <summary>
        /// The number of times the game has asked for the sign-in guide.
        /// </summary>
        internal static int SignInRequests { get; private set; }

        public static void ShowSignIn(int paneCount, bool onlineOnly)
        {
            SignInRequests++;
        }

        public static void ShowMarketplace(PlayerIndex player)
        {
        }
    }

    public class GamerPrivileges
    {
        public bool AllowPurchaseContent { get; internal set; }
    }

    public class SignedInGamer
    {
        public bool IsSignedInToLive { get; internal set; }

        public GamerPrivileges Privileges { get; } = new GamerPrivileges();

        public PlayerIndex PlayerIndex { get; internal set; }
    }

    public class SignedInGamerCollection
    {
        public int Count
        {
            get { return 0; }
        }

        public SignedInGamer this[PlayerIndex index]
        {
            get { return null; }
        }
    }

    public static class Gamer
    {
        public static SignedInGamerCollection SignedInGamers { get; } = new SignedInGamerCollection();
    }
}
