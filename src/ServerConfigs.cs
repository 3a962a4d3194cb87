/*
 * Wraps Firebase Remote Config for the game. Initialize registers a default for every key under
 * the "symmetria_" prefix, once only. The typed getters read values by their unprefixed key, and
 * TryConnect limits fetches to one per configured interval. FetchComplete records the outcome,
 * activates fetched values on success, and then fires every callback added through
 * RegisterCallback. Initialize must run before TryConnect, because it sets the interval and
 * backdates lastTime.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Firebase.RemoteConfig;
using Firebase.Extensions;


public static class ServerConfigs {
    /// <summary>
    /// Multicast delegate of listeners, invoked after each fetch whose status is Success.
    /// </summary>
    static Action onProcessed;
    const string game = "symmetria_";

    static float lastTime;
    static bool initialized;
    /// <summary>
    /// Minutes between fetches; starts at 60 and is replaced by the "configMinutes" value during
    /// Initialize.
    /// </summary>
    static int minutesInterval = minutesIntervalOriginal;
    const int minutesIntervalOriginal = 60; // The original fetch is now set to 60 min

    /* CONNNET */
    public static void Initialize() {
        if (!initialized) {
            var defaults = new Dictionary<string, object>();
            defaults.Add(game + "activec", false);

            defaults.Add(game + "stars1", 2);
            defaults.Add(game + "stars2", 15);
            defaults.Add(game + "stars3", 25);
            defaults.Add(game + "stars4", 30);

            defaults.Add(game + "fbNative", ifcOptions.fbNative);
            defaults.Add(game + "fbWeb", ifcOptions.fbWeb);
            defaults.Add(game + "twNative", ifcOptions.twNative);
            defaults.Add(game + "twWeb", ifcOptions.twWeb);
            defaults.Add(game + "twNativeNova", ifcOptions.twNativeNova);
            defaults.Add(game + "twWebNova", ifcOptions.twWebNova);
            defaults.Add(game + "twNativeVallezo", ifcOptions.twNativeVallezo);
            defaults.Add(game + "twWebVallezo", ifcOptions.twWebVallezo);
            defaults.Add(game + "rateWeb", ifcOptions.rateWeb);
            defaults.Add(game + "storeWeb", ifcOptions.storeWeb);
            defaults.Add(game + "moreWeb", ifcOptions.moreWeb);
            defaults.Add(game + "configMinutes", minutesIntervalOriginal);

            defaults.Add(game + "interstitial", SymmetriaNS.Publi.interstitialTimeOrig);

            // Registers one empty-string default per index 0 to 2, keyed by
            // Localization.FileName(i) followed by "_1".
            for (int i = 0; i < Localization.langCount; i++) {
                string loc = Localization.FileName(i);
                defaults.Add(game + loc + "_" + 1, string.Empty);
            }

            defaults.Add(game + ArchlevelLevel.configName, string.Empty);
            defaults.Add(game + AverageSystem.configName, string.Empty);


            FirebaseRemoteConfig.SetDefaults(defaults);

            // Read right after SetDefaults, before any fetch of this session has completed.
            minutesInterval = GetInt("configMinutes", minutesIntervalOriginal);
            // Backdating by a full interval makes the first TryConnect pass its check at once;
            // with 60 minutes, lastTime becomes Time.time minus 3600 seconds.
            lastTime = Time.time - (minutesInterval * 60);

            initialized = true;
        }
    }

    public static bool GetBool(string _key, bool _default) {
        // The value is returned only when the prefixed key is among FirebaseRemoteConfig.Keys;
        // otherwise the caller's default is used, not the one registered in Initialize.
        foreach (string key in FirebaseRemoteConfig.Keys) {
            if (key == game + _key) {
                var configValue = FirebaseRemoteConfig.GetValue(game + _key);
                return configValue.BooleanValue;
            }
        }

        return _default;
    }

    public static string GetString(string _key, string _default = "") {
        foreach (string key in FirebaseRemoteConfig.Keys) {
            if (key == game + _key) {
                var configValue = FirebaseRemoteConfig.GetValue(game + _key);
                return configValue.StringValue;
            }
        }

        return _default;
    }

    public static int GetInt(string _key, int _default) {
        foreach (string key in FirebaseRemoteConfig.Keys) {
            if (key == game + _key) {
                var configValue = FirebaseRemoteConfig.GetValue(game + _key);
                // The long value is narrowed to int with a plain cast.
                return (int)configValue.LongValue;
            }
        }

        return _default;
    }

    public static void RegisterCallback(Action _callback) {
        onProcessed += _callback;
        // A listener added after the first successful fetch runs immediately, and again on later
        // fetches.
        if (getFirst)
            _callback();
    }

    /* FETCH */
    public static bool getFirst;

    /// <summary>
    /// Envia peticion al servidor para recibir la configuracion. Por default realiza la peticion cada 60 min. Puedes modificar el parametro configMinutes desde la consola de firebase.
    /// </summary>
    public static void TryConnect() {
        // Example: with 60 minutes the check passes once 3600 seconds of Time.time have gone by
        // since lastTime. lastTime is set before the request, so calls made while a fetch is in
        // flight are skipped.
        if (Time.time - lastTime >= minutesInterval * 60) {
            lastTime = Time.time;
            // The same interval is passed as the cache expiration, so cached values younger than
            // it may be returned instead of a new request being made.
            var fetchTask = FirebaseRemoteConfig.FetchAsync(TimeSpan.FromMinutes(minutesInterval));
            fetchTask.ContinueWithOnMainThread(FetchComplete);
        }
    }

    static void FetchComplete(System.Threading.Tasks.Task fetchTask) {
        if (fetchTask.IsCanceled) {
            Debug.Log("Fetch canceled.");
            // Backing lastTime off by half an interval brings the next attempt after half the
            // usual wait; with 60 minutes that is 1800 seconds.
            lastTime = Time.time - (minutesInterval * 30);
        }
        else if (fetchTask.IsFaulted) {
            Debug.Log("Fetch encountered an error.");
            lastTime = Time.time - (minutesInterval * 30);
        }
        else if (fetchTask.IsCompleted) {
            Debug.Log("Fetch completed successfully!");
            lastTime = Time.time;
        }

        var info = FirebaseRemoteConfig.Info;
        // Reads the library's last fetch status rather than the task state, so values are
        // activated and callbacks fire only when that status is Success.
        switch (info.LastFetchStatus) {
            case LastFetchStatus.Success:
                FirebaseRemoteConfig.ActivateFetched();

                if (onProcessed != null)
                    onProcessed();
                // Set only after the callbacks have run, so a listener registered from inside one
                // of them waits for the next successful fetch.
                getFirst = true;
                Debug.Log("Remote data loaded and ready.");
                break;
            case LastFetchStatus.Failure:
                switch (info.LastFetchFailureReason) {
                    case FetchFailureReason.Error:
                        Debug.Log("Fetch failed for unknown reason");
                        break;
                    case FetchFailureReason.Throttled:
                        Debug.Log("Fetch throttled until " + info.ThrottledEndTime);
                        break;
                }
                break;
            case LastFetchStatus.Pending:
                Debug.Log("Latest Fetch call still pending.");
                break;
        }
    }

    static void Checker() {
    }
}
