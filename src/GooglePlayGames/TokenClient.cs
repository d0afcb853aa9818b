/*
 * Token access for the client: the Set and AddOauthScopes methods set what is requested,
 * FetchTokens takes an int callback, and GetEmail, GetAuthCode and GetIdToken return strings.
 * GetAnotherServerAuthCode passes a new code to its callback, and Signout and NeedsToRun complete
 * the interface.
 */
using System;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.OurUtils;

namespace GooglePlayGames
{
    internal interface TokenClient
    {
        string GetEmail();
        string GetAuthCode();
        string GetIdToken();
        void GetAnotherServerAuthCode(bool reAuthenticateIfNeeded, Action<string> callback);
        void Signout();
        void SetRequestAuthCode(bool flag, bool forceRefresh);
        void SetRequestEmail(bool flag);
        void SetRequestIdToken(bool flag);
        void SetWebClientId(string webClientId);
        void SetAccountName(string accountName);
        void AddOauthScopes(string[] scopes);
        void SetHidePopups(bool flag);
        bool NeedsToRun();
        void FetchTokens(Action<int> callback);
    }
}
