/*
 * Holds the game's persistent settings as static pref objects that Initialize fetches by key from
 * SaveCentral. Every field stays null until Initialize runs, so it has to come before any read.
 * Initialize also hooks the callback that lets server configuration replace the URLs in
 * ifcOptions.
 */
using UnityEngine;
using UnityEngine.UI;

public static class Options
{
    public static PrefBool music;
    public static PrefBool sound;
    public static PrefInt language;
    public static PrefBool rateDone;
    public static PrefBool facebookDone;
    public static PrefBool twitterDone;
    public static PrefBool hints;
    public static PrefBool gCenter;
    public static PrefBool colorHelp;
    public static PrefBool lefty;
    public static PrefBool notime;

    public static void Initialize()
    {
        // The as cast leaves a field null, rather than throwing, when the pref stored under that
        // key is of another type.
        gCenter = SaveCentral.GetPref("gCenter") as PrefBool;
        colorHelp = SaveCentral.GetPref("colorHelp") as PrefBool;

        language = SaveCentral.GetPref("language") as PrefInt;
        music = SaveCentral.GetPref("music") as PrefBool;
        sound = SaveCentral.GetPref("sound") as PrefBool;
        rateDone = SaveCentral.GetPref("rateDone") as PrefBool;
        facebookDone = SaveCentral.GetPref("facebookDone") as PrefBool;
        twitterDone = SaveCentral.GetPref("twitterDone") as PrefBool;
        hints = SaveCentral.GetPref("hints") as PrefBool;
        lefty = SaveCentral.GetPref("lefty") as PrefBool;
        notime = SaveCentral.GetPref("notime") as PrefBool;

        ifcOptions.RegisterUrls();
    }
}
