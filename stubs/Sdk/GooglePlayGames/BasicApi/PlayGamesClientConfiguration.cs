// Stand-in for Google Play Games' GooglePlayGames.BasicApi.PlayGamesClientConfiguration and its Builder.
namespace GooglePlayGames.BasicApi
{
    public struct PlayGamesClientConfiguration
    {
        public static readonly PlayGamesClientConfiguration DefaultConfiguration = new Builder().Build();

        private PlayGamesClientConfiguration(Builder builder)
        {
            EnableSavedGames = builder.savedGames;
            IsRequestingIdToken = builder.idToken;
        }

        public bool EnableSavedGames { get; private set; }
        public bool IsRequestingIdToken { get; private set; }

        /// <summary>
        /// Only two options here; the plugin's builder also requests email, server auth codes and
        /// OAuth scopes.
        /// </summary>
        public class Builder
        {
            internal bool savedGames;
            internal bool idToken;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public Builder RequestIdToken()
            {
                idToken = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration(this);
            }
        }
    }
}
