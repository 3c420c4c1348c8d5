/*
 * Declares the platform hooks for Play Games. An implementation builds the native platform
 * configuration and a token client, given a reset flag. The token client returns the email and
 * access token directly. It delivers an ID token for a server client ID through a callback.
 */
namespace GooglePlayGames
{
    using System;
    using UnityEngine.SocialPlatforms;
    using GooglePlayGames.BasicApi;
    using GooglePlayGames.BasicApi.Multiplayer;
    using GooglePlayGames.BasicApi.RealTime;
    using UnityEngine;
    using UnityEngine.Advertisements;
    using GooglePlayGames.Native.PInvoke;

    /// <summary>
    /// Delegate taking an id, a progress value and a callback that gets a success flag.
    /// </summary>
    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);

    internal interface IClientImpl
    {
        GooglePlayGames.Native.PInvoke.PlatformConfiguration CreatePlatformConfiguration();
        TokenClient CreateTokenClient(bool reset);
    }

    internal interface TokenClient
    {
        string GetEmail();

        string GetAccessToken();

        void GetIdToken(string serverClientId, Action<string> idTokenCallback);

        void SetRationale(string rationale);
    }
}
