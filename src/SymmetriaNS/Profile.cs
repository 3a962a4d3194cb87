/*
 * Holds one player's records: one per campaign level, endless records for normal and no-time
 * modes, and a battle record, plus the pref for the highest starred level. Initialize either
 * creates a fresh profile with a device-and-time ID or loads the one named by the 'currentUser'
 * PlayerPrefs key, and makes it current. The Refresh and Process methods update the matching
 * Record after a game and report it to Analytics; campaign wins with stars also raise the level
 * and save.
 */
namespace SymmetriaNS {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public class Profile {
        public static Profile currentProfile;

        public List<Record> records;
        public PrefInt level;

        public bool clouded;

        public Record endless_normal;
        public Record endless_notime;

        public static Profile creatingProfile;

        public Profile(string _id) {
            id = _id;

            records = new List<Record>();
            for (int i = 0; i < LevelSystem.levelCount; i++) {
                records.Add(new Record(this, i));
            }

            endless_normal = new Record("survival");
            endless_notime = new Record("z_survival");

            battle = new Record("battle");

            level = SaveCentral.GetPref("level") as PrefInt;
        }

        /// <summary>
        /// The field initializer runs before the constructor body, which then overwrites it with
        /// the given id.
        /// </summary>
        public string id = string.Empty;

        /// <summary>
        /// Chosen on every access from the no-time option, so switching the option switches which
        /// record is updated.
        /// </summary>
        public Record endless { get { return Options.notime.content ? endless_notime : endless_normal; } }
        public Record battle;
        /// <summary>
        /// Recounted on each access as the number of levels with all 3 stars.
        /// </summary>
        public int goldStars { get { return CalculateStars(); } }

        int CalculateStars() {
            int tempInt = 0;
            for (int i = 0; i < records.Count; i++) {
                if (records[i].stars == 3) { tempInt++; }
            }
            return tempInt;
        }

        /// <summary>
        /// Returns whole seconds since 1970-01-01 UTC, truncated; the local time is converted to
        /// UTC before subtracting.
        /// </summary>
        public static long NowSeconds() {
            return GetSeconds(DateTime.Now);
        }

        static long GetSeconds(DateTime date) {
            var dt = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return (long)((date.ToUniversalTime() - dt).TotalSeconds);
        }

        private static void CreateUser(bool _setCurrent = false) {
            Debug.Log("[PROFILE]: Creating new profile");
            // The device ID plus the current tick count, so a new profile on the same device gets
            // a new ID.
            string tempUser = Helpers.uniqueID_time;

            Profile tempProfile = new Profile(tempUser);
            if (_setCurrent)
                SetCurrentProfile(tempProfile);
            tempProfile.Save();
        }

        public static void SetCurrentProfile(Profile _profile) {
            Debug.Log("[PROFILE] Setting current profile " + _profile.id);
            currentProfile = _profile;
            PlayerPrefs.SetString("currentUser", _profile.id);
        }

        public static void Initialize() {
            if (!PlayerPrefs.HasKey("currentUser")) {
                CreateUser(true);
            } else {
                Debug.Log("Has current user");
                string us = PlayerPrefs.GetString("currentUser");
                Profile tempProfile = new Profile(us);
                tempProfile.Load();

                SetCurrentProfile(tempProfile);

                Interface.instance.mainMenu.gameObject.SetActive(true);
            }
        }

        public Record.RecordSyncResult RefreshRecord(int _level, bool _win, int _rounds, float _time, int _errors) {
            // Stars are judged before the record is updated, from this game's time and rounds
            // only.
            bool wonStars = _win && records[_level].GetLevel().Stars(_time, _rounds) > 0;
            Record.RecordSyncResult result = records[_level].UpdateRecord(_rounds, _time, _errors);
            Analytics.FinishedCampaign(records[_level], wonStars, _rounds, _time, _errors);
            bool isBest = result == Record.RecordSyncResult.BestNew;

            if (wonStars) {
                // level only ever rises and keeps the highest level won with stars.
                if (_level > level.content) { level.SetValue(_level); }
                Interface.instance.CheckConst(_level);
                Save();
            }

            int index = Zone.ZoneIndexForLevel(_level);
            IfcZone.zoneInstances[index].Refresh();
            // The last level of a zone also refreshes the next zone; for example, a zone starting
            // at 10 with 5 levels ends at 14. No next zone is refreshed after index 4.
            if (_level == Zone.ZoneIndex(index) + Zone.ZoneCount(index) - 1) { // Si es el último del area, refresh al de después
                if (index < 4) {
                    IfcZone.zoneInstances[index + 1].Refresh();
                }
            }
            return result;
        }

        public Record.RecordSyncResult ProcessSurvival(int _score, float _time, int _errors) {
            //process
            Record.RecordSyncResult res = endless.UpdateRecord(_score, _time, _errors);
            //analytics
            Analytics.FinishedSurvival(endless, _score, _time, _errors);
            return res;
        }

        public Record.RecordSyncResult ProcessBattle() {
            Record.RecordSyncResult res = battle.UpdateRecord(0, 0, 0);
            //analytics
            Analytics.FinishedBattle(battle);
            return res;
        }

        public void Save() {
            Debug.Log("SAVE PROFILE " + id);
            // Only the clouded flag is written here; level is kept by its own pref.
            PlayerPrefs.SetInt(id + "_clouded", (clouded ? 1 : 0));
        }


        public void Load() {
            Debug.Log("LOAD PROFILE " + id);
            // Takes the larger of the per-profile stored level (-1 if none) and the pref, so
            // loading never lowers progress.
            level.SetValue(Mathf.Max(PlayerPrefs.GetInt(id + "_level", -1), level.content), false);

            clouded = PlayerPrefs.GetInt(id + "_clouded", 0) > 0 ? true : false;
        }
    }
}
