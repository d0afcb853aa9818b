using System;

namespace LanteTra
{
    /// <summary>
    /// The signed-in profile as the save code sees it: how the player signed in and the key that
    /// encodes the profile's save file. A DB.AuthResult (AuthenticationManager) converts to it.
    /// </summary>
    public static class Auth
    {
        public enum AuthMethod
        {
            none,
            local,
            playService,
            gameCenter,
            fail
        }

        public struct AuthResult
        {
            public readonly AuthMethod method;
            public readonly string key;
            public readonly string playerID;
            public readonly string profilePath;

            public AuthResult(AuthMethod method, string key, string playerID, string profilePath)
            {
                this.method = method;
                this.key = key;
                this.playerID = playerID;
                this.profilePath = profilePath;
            }

            public static implicit operator AuthResult(DB.AuthResult result)
            {
                AuthMethod method;
                if (!Enum.TryParse(result.method.ToString(), out method))
                {
                    method = AuthMethod.none;
                }
                return new AuthResult(method, result.key, result.playerID, result.profilePath);
            }
        }
    }
}
