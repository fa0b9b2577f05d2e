/*
 * Declares per-platform hooks: building a PlatformConfiguration, creating a TokenClient with a
 * reset flag, and fetching player stats for a native IntPtr client into a callback with a status
 * code.
 */
using System;
using UnityEngine;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using GooglePlayGames.Native.PInvoke;
using GooglePlayGames.OurUtils;


namespace GooglePlayGames
{
		internal interface IClientImpl
    {
				PlatformConfiguration CreatePlatformConfiguration();

        TokenClient CreateTokenClient(bool reset);

				void GetPlayerStats(IntPtr apiClient, Action<CommonStatusCodes, PlayGamesLocalUser.PlayerStats> callback);
    }
}
