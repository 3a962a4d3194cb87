/*
 * Keeps local preferences in step with a per-user node in Firebase Realtime Database after an
 * anonymous Firebase sign-in. Initialize sets up the database reference, the auth listener and the
 * local ID prefs, then Login signs in and calls Check. Check starts one guarded sync run, either
 * when forced or when fifteen minutes have passed since the last successful run. A run first makes
 * sure a cloud user ID exists, looked up or registered under Ranking.id, and that this device is
 * listed. Synchronize then compares save counters and merges, uploads or ends. processing,
 * lastTime and the end callbacks are shared state: every run ends through SetProcessing(false,
 * ...), and DeadTrigger ends any run still open after ten seconds as a failure.
 */
namespace SymmetriaNS {
    using UnityEngine;

    using Firebase;
    using Firebase.Auth;
    using Firebase.Unity.Editor;
    using Firebase.Database;
    using Firebase.Extensions;

    using System;
    using System.Collections;
    using System.Collections.Generic;

    public static class Octahedron {
        public const string game = "symmetria";
        public static PrefString id;
        public static PrefString gc_id;
        public static PrefBool registeredDevice;
        static bool initialized = false;
        static float lastTime = -1f;
        /// <summary>
        /// Minimum gap in seconds between unforced sync runs, 900 s; a failed run backdates
        /// lastTime so the next one is allowed after 450 s instead.
        /// </summary>
        const float interTime = 15f * 60f;
		
        public static bool newGame = true;
        /// <summary>
        /// When false, Connected skips the forced run and only clears lastTime, so the next Check
        /// is allowed at once.
        /// </summary>
        public static bool enabledS = true;

        /// <summary>
        /// actionEnd is called at the end of every run; actionEndTemp collects one-shot callbacks
        /// passed to Check and is cleared after it fires.
        /// </summary>
        private static Action<bool> actionEnd;
        private static Action<bool> actionEndTemp;

        public static bool processing;
        public static DatabaseReference reference;

        static FirebaseAuth auth;
        static FirebaseUser user;
        /// <summary>
        /// logged is set only after a successful anonymous sign-in; logging blocks a second sign-in
        /// while one is in flight.
        /// </summary>
        static bool logged = false;
        static bool logging = false;

        public static void Initialize() {
            // Sets the database URL used when running in the Unity editor, before the default
            // database instance is read on the next line.
            FirebaseEditorExtensions.SetEditorDatabaseUrl(
                FirebaseApp.DefaultInstance, "https://cloud-save.example/"
            );

            reference = FirebaseDatabase.DefaultInstance.RootReference;

            auth = FirebaseAuth.DefaultInstance;
            auth.StateChanged += AuthStateChanged;
            // Calling the handler once directly records any user already current, so the cached
            // user matches auth.CurrentUser before Login runs.
            AuthStateChanged(Interface.instance, null);

            // The prefs are created only here, so reading id, gc_id or registeredDevice before
            // Initialize finds null.
            id = new PrefString("octahedron_id", Pref.MergeType.Local, null, true);
            gc_id = new PrefString("octahedron_last_gc_id", Pref.MergeType.Local, null, true);
            registeredDevice = new PrefBool("octahedron_registeredDevice", Pref.MergeType.Local, false, true);
            
            initialized = true;

            if (!logged && !logging) {
                Login();
            }
        }

        /// <summary>
        /// Compares against the cached user: a new non-null CurrentUser counts as a sign-in, and a
        /// null one after a known user counts as a sign-out; it only logs and updates the cache.
        /// </summary>
        static void AuthStateChanged(object sender, System.EventArgs eventArgs) {

            if (auth.CurrentUser != user) {
                bool signedIn = user != auth.CurrentUser && auth.CurrentUser != null;
                if (!signedIn && user != null) {
                    Debug.Log("Signed out " + user.UserId);
                }
                user = auth.CurrentUser;
                if (signedIn) {
                    Debug.Log("Signed in " + user.UserId);
                    Debug.Log("  Anonymous: " + user.IsAnonymous);
                    Debug.Log("  Email Verified: " + user.IsEmailVerified);

                    List<IUserInfo> info = new List<IUserInfo>(user.ProviderData);
                    if (info.Count > 0) {
                        foreach (IUserInfo profile in user.ProviderData) {
                            Debug.Log("  Provider Data: " + profile.DisplayName);
                        }
                    }
                }
            }
        }

        static void Login() {
            if(!logged && !logging) {
                logging = true;
                // The continuation clears logging on every outcome; a cancelled or failed attempt
                // leaves logged false, so the next Check or Initialize tries again.
                auth.SignInAnonymouslyAsync().ContinueWithOnMainThread(task => {
                    logging = false;
                    if (task.IsCanceled) {
                        Debug.LogError("SignInAnonymouslyAsync was canceled.");
                        return;
                    }
                    if (task.IsFaulted) {
                        Debug.LogError("SignInAnonymouslyAsync encountered an error: " + task.Exception);
                        return;
                    }

                    user = task.Result;

                    logged = true;
                    // Unforced, so the run starts only if the interval since lastTime has passed.
                    Octahedron.Check();

                    Debug.LogFormat("User signed in successfully: {0} ({1})", user.DisplayName, user.UserId);
                });
            }
        }

        /// <summary>
        /// Only a true-to-false change fires the end callbacks, but every false call restamps
        /// lastTime. With interTime 900, a failure at Time.time 1000 sets lastTime to 550, so an
        /// unforced Check passes again from 1450; a success at 1000 waits until 1900.
        /// </summary>
        public static void SetProcessing(bool _mode, bool _success) {
            if (_mode != processing) {
                if (!_mode) {
                    ProcessEnd(_success);
                }
            }

            if (!_mode) {
                lastTime = _success ? Time.time : Time.time - (interTime - 450f);// try again in 450s
            }

            processing = _mode;
        }

        static void ProcessEnd(bool _success) {
            if(actionEnd != null) {
                actionEnd(_success);
            }

            // Cleared after the call, so each callback passed to Check fires for one run only.
            if (actionEndTemp != null) {
                actionEndTemp(_success);
                actionEndTemp = null;
            }
        }

        public static void Connected() {
            if (!initialized) { Initialize(); }
            if (enabledS) {
                Check(true);
            } else {
                // A negative lastTime makes the next Check reset it to Time.time - interTime,
                // which passes the interval test immediately.
                lastTime = -interTime;
            }
        }

        /// <summary>
        /// Watchdog started with every run: after 10 s it ends a still-open run as a failure, which
        /// also schedules a retry in 450 s, then destroys its own coroutine host.
        /// </summary>
        public static IEnumerator DeadTrigger(AS_CoroutineCaller _caller) {
            yield return new WaitForSeconds(10f);
            if (processing) {
                SetProcessing(false, false);
            }
            AS_Methods.Destroy(_caller);
        }

        /// <summary>
        /// The callback is added even when no run starts, and then waits for whichever run ends
        /// next. A run needs a finished sign-in, no run in progress, force or an elapsed interval,
        /// and network reachability; when not signed in, Check only starts Login.
        /// </summary>
        public static bool Check(bool force = false, Action<bool> _action = null) {
            if (!initialized) { Initialize(); }

            // On the first call lastTime is backdated so the interval test passes straight away.
            if(lastTime < 0) { lastTime = Time.time - interTime; }

            actionEndTemp += _action;

            bool ret = false;

            if (!logging && logged && !processing && (force || Time.time - lastTime >= interTime) && Application.internetReachability != NetworkReachability.NotReachable) {

                // processing is set before any async work, so overlapping Checks are refused until
                // SetProcessing(false, ...).
                SetProcessing(true, false);
                AS_CoroutineCaller caller = AS_CoroutineCaller.Create();
                caller.StartCoroutine(DeadTrigger(caller));

                // When the ID is missing, MakeID carries the run on to Synchronize or Register by
                // itself; with an empty Ranking.id nothing continues it, and DeadTrigger ends it.
                if (CheckIDs(force)) {
                    Synchronize();
                }
            } else if(!logged) {
                Login();
            }

            return ret;
        }

        /// <summary>
        /// Device registration is tried first, but it only acts once an ID is known.
        /// </summary>
        static bool CheckIDs(bool force) {
            CheckDevice();
            if (!string.IsNullOrEmpty(id.content)) {
                return true;
            } else {
                MakeID();
                return false;
            }
        }

        /// <summary>
        /// Acts only while registeredDevice is false. It reads users/&lt;id&gt;/devices and, if
        /// this device's Identifier.unique key is absent, writes the current UTC time under it; the
        /// flag is set only when that write is not faulted. When the key is already present, the
        /// flag is left unchanged.
        /// </summary>
        static void CheckDevice() {
            if (!string.IsNullOrEmpty(id.content)) {
                if (!registeredDevice.content) {
                    FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child("devices").GetValueAsync().ContinueWithOnMainThread(task => {
                        if (!task.IsFaulted) {
                            bool found = false;
                            DataSnapshot snap = task.Result;
							foreach (DataSnapshot child in snap.Children) {
                                if (child.Key == Identifier.unique) {
                                    found = true;
                                }
                            }

                            if (!found) {
                                Dictionary<string, object> dict = new Dictionary<string, object>();
                                // A multi-path update keyed by absolute path, so only this one
                                // child is written.
                                dict["/users/" + id.content + "/devices/" + Identifier.unique] = DateTime.UtcNow.ToString();

                                reference.UpdateChildrenAsync(dict).ContinueWithOnMainThread(task2 => {
                                    if (!task2.IsFaulted) {
                                        registeredDevice.SetValue(true);
                                    }
                                });
                            }
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Looks up references/&lt;Ranking.id&gt;: a stored value is an existing cloud ID, which is
        /// adopted and synced, while no value leads to Register. Does nothing when Ranking.id is
        /// empty.
        /// </summary>
        static void MakeID() {
            if (!string.IsNullOrEmpty(Ranking.id)) {
                FirebaseDatabase.DefaultInstance.GetReference("references").Child(Ranking.id).GetValueAsync().ContinueWithOnMainThread(task => {
                    if (task.IsFaulted) {
                        SetProcessing(false, false);
                    } else if (task.IsCompleted) {
                        if (task.Result.Value != null) {
                            id.SetValue((string)task.Result.Value);
                            gc_id.SetValue(Ranking.id);
                            Synchronize();
                        } else {
                            Register();
                        }
                    }
                });
            }
        }

        static void Register() {
            // Push().Key generates a new unique child key locally; nothing is written under users
            // here.
            string savedID = reference.Child("users").Push().Key;
            id.SetValue(savedID);
            gc_id.SetValue(Ranking.id);

            Dictionary<string, object> dict = new Dictionary<string, object>();
            // Maps Ranking.id to the new ID so MakeID finds it on later runs.
            dict["/references/" + Ranking.id] = savedID;

            reference.UpdateChildrenAsync(dict).ContinueWithOnMainThread(task => {
                if (!task.IsFaulted) {
                    Synchronize();
                    // CheckDevice now sees a non-empty id and can register this device.
                    CheckDevice();
                } else {
                    SetProcessing(false, false);
                }
            });
        }

        /// <summary>
        /// Builds one multi-path update. Null values for the '?' and '!' children present in the
        /// given snapshot delete them, then each registered pref adds its own paths under
        /// users/&lt;id&gt;/symmetria/. The run is ended as a success unless the task faulted,
        /// and SaveCentral.EndedUpload receives the same outcome.
        /// </summary>
        public static void Upload(DataSnapshot _data = null) {
            Debug.Log("OCTAHEDRON UPLOAD");
            Dictionary<string, object> dict = new Dictionary<string, object>();
            if(_data != null) {
                if (_data.HasChild("?")) {
                    dict["/users/" + id.content + "/" + game + "/?"] = null;
                }
                if (_data.HasChild("!")) {
                    dict["/users/" + id.content + "/" + game + "/!"] = null;
                }
            }

            foreach (Pref pref in SaveCentral.prefs.Values) {
                pref.UploadReq(dict, "/users/" + id.content + "/" + game + "/");
            }
						
            reference.UpdateChildrenAsync(dict).ContinueWithOnMainThread((task) => {
                Debug.Log("OCTAHEDRON UPLOADED");
                SetProcessing(false, !task.IsFaulted);
                SaveCentral.EndedUpload(!task.IsFaulted);
            });
        }

        /// <summary>
        /// Reads only the server counter first; the whole game node is fetched only when the
        /// counters differ.
        /// </summary>
        static void Synchronize() {
            FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child(game).Child("saveCountServer").GetValueAsync().ContinueWithOnMainThread(task => {
                if (!task.IsFaulted) {
					// -1 marks a missing server counter.
					int num = -1;
					if (task.Result != null && task.Result.Value != null) {
						// The database returns whole numbers as long, hence the cast down to int.
						num = task.Result.Value is long ? (int)((long)task.Result.Value) : (int)task.Result.Value;
					}
                    
                    // When the counters differ, the whole node is downloaded and SaveCentral.Merge
                    // reconciles it; this branch does not call SetProcessing on success.
                    if (SaveCentral.saveCount.content != num) {
                        Debug.Log("OCTAHEDRON DIFF");

                        FirebaseDatabase.DefaultInstance.GetReference("users").Child(id.content).Child(game).GetValueAsync().ContinueWithOnMainThread(task2 => {
                            if (!task2.IsFaulted) {
                                Debug.Log("OCTAHEDRON MERGE");
                                SaveCentral.Merge(task2.Result);
                            }  else {
                                SetProcessing(false, false);
                            }
                        });
                    } else if(SaveCentral.NeedsUpdate()) {
                        Debug.Log("OCTAHEDRON ONLY UPDATE");
                        // The new count is one past the larger of the local and last known server
                        // counts; for example, local 7 and saveCountServer 5 give 8, which is
                        // written to both before uploading.
                        SaveCentral.saveCount.SetValue((SaveCentral.saveCountServer.content > SaveCentral.saveCount.content ? SaveCentral.saveCountServer.content : SaveCentral.saveCount.content) + 1);
                        SaveCentral.saveCountServer.SetValue(SaveCentral.saveCount.content);
                        Upload(null);
                    } else {
                        Debug.Log("OCTAHEDRON S'ALL GOOD MAN");
                        SetProcessing(false, true);
                    }
                } else {
                    SetProcessing(false, false);
                }
            });
        }
    }
}
