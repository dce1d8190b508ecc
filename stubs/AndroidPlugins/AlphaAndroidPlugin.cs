// Stand-in for the game's Android plug-in com.ixnorel.AlphaAndroidPlugin.common (billing, AdMob, phone, SMS, Fiksu).
// Billing answers unpaid: a purchase finishes and fails. Only a test's own call (AnswerNextPurchasePaid) makes one succeed.
// Ads are shown nowhere; the phone has no book, number or country; an SMS is sent nowhere.
using System;

namespace com.ixnorel.AlphaAndroidPlugin
{
	public static class common
	{
		static object activity;
		static string googlePublicKey;
		static bool purchaseFinish = true;
		static bool purchaseSuccess;
		static bool nextPurchasePaid;

		public static bool adShown;
		public static int adPosition;

		static void Log(string msg)
		{
			Console.WriteLine("[android] " + msg);
		}

		public static void AnswerNextPurchasePaid()
		{
			nextPurchasePaid = true;
		}

		public static void SetActivity(object currentActivity)
		{
			activity = currentActivity;
		}

		public static void SetGooglePublicKey(string key)
		{
			googlePublicKey = key;
		}

		public static void Purchase(int storeIndex, string productId, string itemId, bool isDebug)
		{
			purchaseSuccess = nextPurchasePaid;
			nextPurchasePaid = false;
			purchaseFinish = true;
			Log("purchase store " + storeIndex + " item " + itemId + ": " + (purchaseSuccess ? "paid" : "unpaid"));
		}

		public static bool CheckFinish()
		{
			return purchaseFinish;
		}

		public static bool GetPurchaseSuccess()
		{
			return purchaseSuccess;
		}

		public static void InitAdMob(string unitId, int position)
		{
			adPosition = position;
		}

		public static void ReposAdMob(int position)
		{
			adPosition = position;
		}

		public static void ShowAdMob()
		{
			adShown = true;
		}

		public static void HideAdMob()
		{
			adShown = false;
		}

		public static byte[] GetPhoneBook()
		{
			return null;
		}

		public static byte[] GetMyPhoneNumber()
		{
			return null;
		}

		public static byte[] GetMyCountryCode()
		{
			return null;
		}

		public static void SendSMS(string number, string msg)
		{
			Log("SMS to " + number + " not sent: no phone here");
		}

		public static void InitFiksu()
		{
			Log("Fiksu initialised");
		}

		public static int GetDPI()
		{
			return 160;
		}
	}
}
