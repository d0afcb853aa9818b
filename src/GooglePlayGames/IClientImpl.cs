/*
 * Platform hooks for the client: it builds a PlatformConfiguration from the client configuration,
 * creates a TokenClient, fetches player stats through a status and stats callback, and sets the
 * gravity of popups.
 */
namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;
    using System;
    using GooglePlayGames.Native.PInvoke;

    internal interface IClientImpl
    {
        PlatformConfiguration CreatePlatformConfiguration(PlayGamesClientConfiguration clientConfig);
        TokenClient CreateTokenClient(bool reset);
        void GetPlayerStats(IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
        void SetGravityForPopups(IntPtr apiClient, Gravity gravity);        
    }
}
