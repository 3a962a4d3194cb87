/*
 * Relays promo-code redemption between the Code panel and PromoCodeServer: Initialize subscribes
 * once, Redeem sends the code, and a success id is parsed into type/value pairs that may grant
 * premium.
 */
using UnityEngine;

public static class CodeStats {

	private static bool initialized = false;

	public static bool parafernalia;
	public static bool force_parafernalia;

	public static void Initialize() {
		if(!initialized) {
			PromoCodeServer.instance.OnCodeRedeemSuccess += Success;
			PromoCodeServer.instance.OnCodeRedeemFailure += Failure;

			initialized = true;
		}
	}

	public static void Redeem(string _code) {
		Debug.Log("SEND CODE: " + _code);
		PromoCodeServer.instance.RedeemPromoCode(_code);
	}

	public static void Success(string _id) {
		Debug.Log("CODE SUCCESS: " + _id);
		bool hasp = ProcessCode(_id);
		Code.instance.Success(hasp);
	}

	public static void Failure(string _message) {
		int error = 0;
		// Maps server messages to error indices: "this device" gives 1, "longer available" gives
		// 2, anything else 0.
		if(_message.Contains("this device")) error = 1;
		else if(_message.Contains("longer available")) error = 2;
		Debug.Log("CODE FAILURE: " + _message);
		Code.instance.Failure(error);
	}

	private static bool ProcessCode(string _code) {
		bool hasp = false;
		string[] sp = _code.Split('_');
		// Parts pair up as type, value; "iap_symmetria.spremium_x" splits into 3 parts, giving one
		// pair and leaving "x" unread.
		for(int i = 0; i < (sp.Length/2); i++) {
			hasp = hasp || ProcessLine(sp[i*2], sp[(i*2)+1]);
		}
		return hasp;
	}

	private static bool ProcessLine(string _type, string _num) {
		bool hasp = false;
		int num = 0;
		int.TryParse(_num, out num);
		switch(_type) {
		case "iap":
			hasp = hasp || ProcessIAP(_num);
			break;
		case "pref":
			ProcessPref(_num);
			break;
		}
		return hasp;
	}

	private static bool ProcessIAP(string _entry) {
		bool hasp = false;
		// Only this exact entry grants premium and makes the panel show the premium message.
		if(_entry == "symmetria.spremium") {
			hasp = true;
			Purchases.premium.SetValue(true, false);
		}
		return hasp;
	}

	private static void ProcessPref(string _entry) {}
}
