// Stand-in for the Prime31 plug-ins: AdMob interstitials (an ad service) and Google billing (an
// app store). A request makes an interstitial ready; display shows it and uses it up. Billing
// answers every purchase unpaid; only a test's own call raises a purchase that succeeded.
using System;
using UnityEngine;

namespace Prime31
{
	public static class AdMobAndroid
	{
		static bool ready;
		public static void requestInterstitial(string unitId) => ready = true;
		public static bool isInterstitialReady() => ready;
		public static void displayInterstitial()
		{
			if (!ready) return;
			ready = false;
			Engine.Report("[ad] interstitial shown");
		}
	}

	public class GooglePurchase
	{
		public string productId;
	}

	public static class GoogleIABManager
	{
		public static event Action<GooglePurchase> purchaseSucceededEvent;
		public static event Action<string, int> purchaseFailedEvent;
		/// <summary>For tests only: the store reports a paid purchase.</summary>
		public static void raisePurchaseSucceeded(GooglePurchase purchase) => purchaseSucceededEvent?.Invoke(purchase);
		internal static void raisePurchaseFailed(string error, int response) => purchaseFailedEvent?.Invoke(error, response);
	}

	public static class GoogleIAB
	{
		public static void init(string publicKey) => Engine.Report("[billing] ready");
		public static void purchaseProduct(string sku)
		{
			Engine.Report("[billing] " + sku + ": not paid");
			GoogleIABManager.raisePurchaseFailed("not paid", 1);
		}
		public static void consumeProduct(string sku) => Engine.Report("[billing] consumed " + sku);
	}
}
