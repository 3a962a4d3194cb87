// Stands in for the promo-code server: it decides whether a code grants premium, a licence-like check, so every code is refused.
using System;
using UnityEngine;

public class PromoCodeServer {
    public static PromoCodeServer instance { get; } = new PromoCodeServer();
    public event Action<string> OnCodeRedeemSuccess;
    public event Action<string> OnCodeRedeemFailure;

    public void RedeemPromoCode(string _code) {
        Debug.Log("[promo] code " + _code + " refused");
        if (OnCodeRedeemFailure != null) OnCodeRedeemFailure("This code is no longer available.");
    }
}
