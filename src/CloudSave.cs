/*
 * Logs the player into the account backend with an id from Ranking or SaveCentral as username and
 * a per-install random password, registers the account when the login is rejected as invalid
 * credentials, then downloads the account fields and keeps the one whose name contains "cartesian"
 * in cartesianSave. Check throttles attempts, SetProcessing tracks the in-flight request and fires
 * end callbacks when it finishes, and DeadTrigger ends a request still running after 60 seconds.
 */
using UnityEngine;
using System.Collections;
using System;

public static class CloudSave {

	public static int id = -1;	//login match

	public static int dbid = -1;

	public static bool logged = false;
	private static float lastTime = -1;
	/// <summary>
	/// Seconds between unforced attempts; failure paths set lastTime so the next one is due after
	/// 90 seconds instead.
	/// </summary>
	private const float interTime = 180;

	/// <summary>
	/// Countdown in seconds, reduced only inside Check by Time.deltaTime, so it runs down only
	/// while Check is called every frame.
	/// </summary>
	private static float attempt;
	private static string lastId = string.Empty;

	public static bool enabledS = true;

	public static AS_AccountInfo account;
	public static bool processing = false;
		
	public static AS_MySQLField cartesianSave;
	private static string password;	//random per install, never the player id

	public static void Init() {
		account = new AS_AccountInfo();
		id = SecPlayerPrefs.SecurePlayerPrefs.GetInt("dbid", -1);
		password = SecPlayerPrefs.SecurePlayerPrefs.GetString("dbpassword", string.Empty);
		if(password.Length == 0) {
			// 16 random bytes give a 32-character hex password, stored so later logins reuse it.
			password = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16));
			SecPlayerPrefs.SecurePlayerPrefs.SetString("dbpassword", password);
		}
	}

	public static void SetDBId(int _id) {
		SecPlayerPrefs.SecurePlayerPrefs.SetInt("dbid", _id);
		id = _id;
	}

	public static void Connected() {
		if(account == null) Init();
		// When disabled, the negative lastTime makes the next Check reset it to one interval ago,
		// so that call is immediately due.
		if(enabledS) Check(true);
		else lastTime = -interTime;
	}

	public static bool Check(bool force = false, Action<bool> _action = null) {
		if(account == null) Init();
		if(attempt > 0) attempt -= Time.deltaTime;

		// An unset lastTime makes the very first Check due at once.
		if(lastTime < 0) lastTime = Time.time - interTime;
		// The one-shot callback is queued even when no attempt starts and then fires on the next
		// finished request.
		actionEndTemp += _action;

		bool hasAttempted = false;
		if(attempt <= 0 && !processing && (force || Time.time - lastTime >= interTime)) {
			lastId = Ranking.id;
			// Ids of five characters or fewer count as absent; if neither source has a longer id,
			// no login happens but the 10-second wait still applies.
			if(string.IsNullOrEmpty(lastId) || lastId.Length <= 5) lastId = SaveCentral.currentID;
			if(!string.IsNullOrEmpty(lastId) && lastId.Length > 5) {
				hasAttempted = true;
				Login(lastId, password);
			}
			attempt = 10;
		}

		return hasAttempted;
	}

	static Action<bool> actionEnd;
	static Action<bool> actionEndTemp;

	public static void RegisterActionEnd(Action<bool> _action) {
		actionEnd += _action;
	}

	/// <summary>
	/// End callbacks fire only on a change from processing to idle, so calling with false while
	/// already idle does nothing more.
	/// </summary>
	public static void SetProcessing(bool _mode, bool _success) {
		if(_mode != processing) {
			if(!_mode) ProcessEnd(_success);
		}
		processing = _mode;
	}

	static void ProcessEnd(bool _success) {
		if(actionEnd != null) actionEnd(_success);
		if(actionEndTemp != null) {
			actionEndTemp(_success);
			actionEndTemp = null;
		}
	}

	public static IEnumerator DeadTrigger(AS_CoroutineCaller _caller) {
		yield return new WaitForSeconds(60);
		if(processing) SetProcessing(false, false);
		AS_Methods.Destroy(_caller);
	}

	 private static void Login(string _user, string _token) {
		SetProcessing(true, false);
		AS_CoroutineCaller caller = AS_CoroutineCaller.Create();
		caller.StartCoroutine(AS_Login.TryToLogin(_user, _token, delegate (string value) { 
			AS_Methods.Destroy(caller);
			LoginAttempted(value); 
		} ));
		AS_CoroutineCaller caller2 = AS_CoroutineCaller.Create();
		caller2.StartCoroutine(DeadTrigger(caller2));
	}

	private static void LoginAttempted(string callbackMessage) {
		if(AS_ErrorHandling.IsAnError(callbackMessage)) {
			// Only this exact error text leads to registration; any other error ends the request
			// as a failure.
			if(callbackMessage == "Error: Invalid Username / Password") {
				Debug.Log("REGISTER");
				AS_MySQLFieldMethods.TryToDownloadRegistrationForm(account, RegistrationFormDownloaded);
			} else {
				lastTime = Time.time - (interTime - 90f);	//Small cooldown on failures
				SetProcessing(false, false);
			}

		} else {
			// A non-error reply must be the numeric account id.
			int value = Convert.ToInt32(callbackMessage);
			OnSuccessfulLogin(value);
		}
	}

	private static void OnSuccessfulLogin(int _id) {
		logged = true;
		id = _id;
		AS_MySQLFieldMethods.TryToDownload(account, _id, AccountInfoDownloaded);
	}
	
	private static void RegistrationAttempted(string callbackMessage) {
		if(AS_ErrorHandling.IsAnError(callbackMessage)) {
			Debug.Log(callbackMessage);
			lastTime = Time.time - (interTime - 90f);	//Small cooldown on failures
			SetProcessing(false, false);
		} else {
			Debug.Log("REGISTERED");
			Debug.Log(account.customInfo.entryGame);
			// After registering, logs in again with the same credentials, which returns through
			// LoginAttempted.
			Login(lastId, password);
		}
	}
	
	private static void RegistrationFormDownloaded(string callbackMessage) {
		if(AS_ErrorHandling.IsAnError(callbackMessage)) {
			Debug.Log("REGISTRATION FAILED: " + callbackMessage);
			lastTime = Time.time - (interTime - 90f);	//Small cooldown on failures
			SetProcessing(false, false);
		} else {
			foreach(AS_MySQLField field in account.fields) {
				// Id, custominfo and isactive fields are skipped, matched case-insensitively;
				// other fields get username and password by substring match.
				if(field.name.ToLower() == "id" | field.name.ToLower() == "custominfo" | field.name.ToLower() == "isactive") continue;
				if(field.name.ToLower().Contains("username")) field.stringValue = lastId;
				if(field.name.ToLower().Contains("password")) field.stringValue = password;
				if(field.name.ToLower().Contains("cartesian")) cartesianSave = field;
			}
			AS_MySQLFieldMethods.TryToRegister(account, RegistrationAttempted);
		}
	}

	public static void Save() {
		AS_MySQLFieldMethods.TryToUpload(account, id, AccountInfoUploaded);
	}

	private static void AccountInfoUploaded(string message) {
		if(message.ToLower().Contains("error")) {
		} else {
		}
	}

	private static void AccountInfoDownloaded(string message) {
		if(message.ToLower().Contains("error")) {
			lastTime = Time.time - (interTime - 90f);	//Small cooldown on failures
			SetProcessing(false, false);
		} else {
			foreach(AS_MySQLField field in account.fields) {
				if(field.name.ToLower().Contains("cartesian")) cartesianSave = field;
			}
			// A successful download resets the interval, so the next unforced attempt is 180
			// seconds later.
			lastTime = Time.time;
			SetProcessing(false, true);
		}
	}
}
