/*
 * Picks the games-services client for the platform: inside the Unity editor it returns a
 * DummyClient, and on a device it builds a NativeClient from the configuration.
 */
using UnityEngine;
using Logger = GooglePlayGames.OurUtils.Logger;

namespace GooglePlayGames
{
    using BasicApi;
    using Android;
    using Native;

    class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient(PlayGamesClientConfiguration config)
        {
            if (UnityEngine.Application.isEditor)
            {
                Logger.d("Creating IPlayGamesClient in editor, using DummyClient.");
                return new DummyClient();
            } 
            else
            {
                Logger.d("Creating Android IPlayGamesClient Client");
                // The native client is wrapped around an AndroidClient, so it assumes an Android
                // build whenever the editor is not running.
                IPlayGamesClient games_client = new NativeClient(config, new AndroidClient());

                return games_client;
            }
        }
    }
}
