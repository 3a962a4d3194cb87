// Stands in for the GameAnalytics SDK: no analytics service; each event is printed.
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK {
    public enum GAProgressionStatus { Undefined, Start, Complete, Fail }

    public static class GameAnalytics {
        /// <summary>
        /// Any name is printed here; the GameAnalytics SDK checks the event id's colon-separated
        /// parts and drops an event that fails the check.
        /// </summary>
        public static void NewDesignEvent(string _eventName) {
            Debug.Log("[analytics] design event " + _eventName);
        }

        public static void NewDesignEvent(string _eventName, float _eventValue) {
            Debug.Log("[analytics] design event " + _eventName + " = " + _eventValue.ToString(CultureInfo.InvariantCulture));
        }

        public static void NewProgressionEvent(GAProgressionStatus _status, string _progression01, string _progression02, string _progression03, int _score) {
            Debug.Log("[analytics] progression " + _status + " " + _progression01 + ":" + _progression02 + ":" + _progression03 + " score " + _score);
        }
    }
}
