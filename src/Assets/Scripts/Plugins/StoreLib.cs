/*
 * Runs in-app purchases, ads, phone queries and screen DPI through a static Android Java class,
 * and holds per-store product IDs and price data. BuyItem finds or creates a GameObject named
 * "StoreLib" with this component, stores the callback and item index on it, and starts a purchase
 * on the Java side. Update then polls the Java side each frame until it reports finished, and
 * passes the outcome to the callback. While a purchase is pending, isWait makes further BuyItem
 * calls fail at once. The ad calls do nothing until InitAd has run, and StoreInfo fills its price
 * table from a decrypted tab-separated resource.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;

public class CurrentPlugin
{
	/// <summary>
	/// Cast to int, this selects the entry of the products array and is the store index passed to
	/// the Java purchase call.
	/// </summary>
	public const StoreType storeType = StoreType.PlayStore;
	public const bool debugMode = false;
}

public class StoreLib : MonoBehaviour
{
	private OnResultDelegate onResult;
	private int itemIdx;
	/// <summary>
	/// Set when a purchase starts and cleared when polling sees it finish; while true, BuyItem
	/// rejects new requests.
	/// </summary>
	private bool isWait = false;

	public delegate void OnResultDelegate(bool succeed, int itemIdx);


	/// <summary>
	/// Shared by all instances; while null, every BuyItem call reports failure at once.
	/// </summary>
	private static StoreProduct[] products;

	public static void SetProducts(StoreProduct[] products)
	{
		StoreLib.products = products;
	}

	/// <summary>
	/// On rejection the callback runs synchronously with false; otherwise it runs later, from
	/// Update.
	/// </summary>
	public static void BuyItem(int item, OnResultDelegate onResult)
	{
		if(products == null)
		{
			onResult(false, item);
			return;
		}

		GameObject obj = null;

		if(obj == null)
			obj = GameObject.Find("StoreLib");

		if(obj == null)
			obj = new GameObject("StoreLib");

		if(obj != null)
		{
			StoreLib script = obj.GetComponent<StoreLib>();

			if(script == null)
				script = obj.AddComponent<StoreLib>();

			if(script.isWait)
			{
				onResult(false, item);
				return;
			}
			else
			{
				script.onResult = onResult;
				script.itemIdx = item;

				script.BuyItemAndroid(item);
			}
		}
	}
	
	/// <summary>
	/// isCheckForPurchaseResult is set last, so Update starts polling only after the purchase
	/// request has been sent.
	/// </summary>
	void BuyItemAndroid(int item)
	{
		isWait = true;

		InitPlugin();

		// For example, if the store index is 1 and item is 2, the purchase uses products[1].appID
		// and products[1].itemID[2].
		int storeIndex = (int)CurrentPlugin.storeType;

		InAppPurchase(storeIndex, products[storeIndex].appID, products[storeIndex].itemID[item], false);

		isCheckForPurchaseResult = true;
	}

	private bool isCheckForPurchaseResult = false;

	/// <summary>
	/// In the editor inApp stays null, so CheckIsFinish returns true and CheckIsSuccess false, and
	/// the callback reports failure on the next frame.
	/// </summary>
	void Update()
	{
		if(isCheckForPurchaseResult)
		{
			bool isFinish = CheckIsFinish();
			
			if (isFinish)
			{
				// Both flags are cleared before the callback, so the callback may start a new
				// purchase without it being rejected or its polling switched off.
				isCheckForPurchaseResult = false;

				bool isSuccess = CheckIsSuccess();
				isWait = false;

				if (onResult != null)
					onResult(isSuccess, itemIdx);
			}
		}
	}

	/// <summary>
	/// Polls every half second rather than every frame, and reports the result the same way Update
	/// does.
	/// </summary>
	IEnumerator CheckForPurchaseResult()
	{
		while (true)
		{
			yield return new WaitForSeconds(0.5f);

			bool isFinish = CheckIsFinish();
			
			if (isFinish) break;
		}
		

		bool isSuccess = CheckIsSuccess();

		isWait = false;

		if (onResult != null)
			onResult(isSuccess, itemIdx);
	}
	
	// GooglePlay
	
	static string googleKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	
	static bool initAdMob = false;
	
	/// <summary>
	/// Stays null in the editor, where InitPlugin creates nothing.
	/// </summary>
	static AndroidJavaClass inApp;
	
	/// <summary>
	/// Runs its setup only once; later calls return at once because inApp is already set.
	/// </summary>
	public static void InitPlugin()
	{
		if (inApp != null) return;
		
		if (!Application.isEditor)
		{
			Application.runInBackground = true;
			
			using (AndroidJavaClass activityClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activityObject = activityClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					inApp = new AndroidJavaClass("com.ixnorel.AlphaAndroidPlugin.common");
					inApp.CallStatic("SetActivity", activityObject);
				}
			}
		}
	}
	
#region Biling
	
	/// <summary>
	/// If inApp is null, nothing is sent, and polling then reports the purchase as finished and
	/// failed.
	/// </summary>
	static void InAppPurchase(int storeIndex, string prodID, string itemID, bool isDebug)
	{
		if (inApp == null) return;
		
		// Google key must initialize before the control calling.
		if (storeIndex == 0)
			inApp.CallStatic("SetGooglePublicKey", googleKey);
		
		inApp.CallStatic("Purchase", storeIndex, prodID, itemID, isDebug);
	}

	static bool CheckIsFinish()
	{
		if (inApp == null) return true;

		return inApp.CallStatic<bool>("CheckFinish");
	}

	static bool CheckIsSuccess()
	{
		if (inApp == null) return false;

		return inApp.CallStatic<bool>("GetPurchaseSuccess");
	}
	
#endregion
	
#region AdMob
	
	/// <summary>
	/// Holds the enum's default value until ShowAd is called with a position; InitAd uses it as the
	/// first position.
	/// </summary>
	static AdPosition curAdPos;
	
	/// <summary>
	/// Sets the flag only after the Java call, so InitAd, ShowAd and HideAd are ignored until this
	/// has run.
	/// </summary>
	static void InitAdMob(string unitID, int posNo)
	{
		if (initAdMob) return;
		
		inApp.CallStatic("InitAdMob", unitID, posNo);
		initAdMob = true;
	}
	
	static void ReposAdMob(int posNo)
	{
		inApp.CallStatic("ReposAdMob", posNo);
	}

	static void HideAdMob()
	{
		inApp.CallStatic("HideAdMob");
	}

	static void ShowAdMob()
	{
		inApp.CallStatic("ShowAdMob");
	}
	
#endregion
	
#region PhoneBook
	
	/// <summary>
	/// The Java side returns raw bytes, which are decoded with the platform default encoding; a
	/// null result gives an empty string.
	/// </summary>
	public static string GetPhoneBook()
	{
		byte[] strBook = inApp.CallStatic<byte[]>("GetPhoneBook");
		string convertBook = string.Empty;
		
		if (strBook != null)
			convertBook = System.Text.Encoding.Default.GetString(strBook);
		
		return convertBook;
	}
	
	public static string GetMyPhoneNumber()
	{
		byte[] myNum = inApp.CallStatic<byte[]>("GetMyPhoneNumber");
		string convertNum = string.Empty;

		if (myNum != null)
			convertNum = System.Text.Encoding.Default.GetString(myNum);
		
		return convertNum;
	}

	public static string GetMyCountryCode()
	{
		byte[] myCode = inApp.CallStatic<byte[]>("GetMyCountryCode");
		string convertCode = string.Empty;

		if (myCode != null)
			convertCode = System.Text.Encoding.Default.GetString(myCode);

		return convertCode;
	}

	public static void SendSMS(string number, string msg)
	{
		inApp.CallStatic("SendSMS", number, msg);
	}

#endregion

#region Fiksu

	public static void InitFiksu()
	{
		if (inApp == null) return;
		
		inApp.CallStatic("InitFiksu");
	}

#endregion

#region User function

	/// <summary>
	/// If you want to set in another key, use this function.
	/// </summary>
	public static void SetGooglePublicKey(string key)
	{
		googleKey = key;
	}

	/// <summary>
	/// Gets the DPI.
	/// </summary>
	public static int GetDPI()
	{
		// Returns 0 in the editor, where there is no Java class to ask.
		if (Application.isEditor)
			return 0;
		
		int dpi = 0;
		
		InitPlugin();
		
		dpi = inApp.CallStatic<int>("GetDPI");
		
		return dpi;
	}
	
	/// <summary>
	/// Init the ad.
	/// If you call this once, this function is ignored.
	/// </summary>
	public static void InitAd(string adID) 
	{
		if (Application.isEditor)
			return;
		
		// A second call is ignored once ads are set up, even if the ad ID differs.
		if (initAdMob) return;
		
		InitPlugin();
		
		InitAdMob(adID, (int)curAdPos);
	}
	
	/// <summary>
	/// Shows the ad.
	/// </summary>
	/// <param name="adPos">Ad position. <seealso cref="AdPosition"/></param>
	public static void ShowAd(AdPosition adPos) 
	{
		if (Application.isEditor)
			return;
		
		if (!initAdMob) return;
		
		// A reposition call is sent only when the position changes, so showing the ad again at the
		// same place needs one call only.
		if ((int)curAdPos != (int)adPos)
			ReposAdMob((int)adPos);
		
		curAdPos = adPos;
		ShowAdMob();
	}

	/// <summary>
	/// Sets the previous position and shows.
	/// </summary>
	public static void ShowAd()
	{
		if (Application.isEditor)
			return;
		
		if (!initAdMob) return;
		
		ShowAdMob();
	}

	/// <summary>
	/// Hides the ad.
	/// </summary>
	public static void HideAd()
	{
		if (Application.isEditor)
			return;
		
		if (!initAdMob) return;
		
		HideAdMob();
	}

	public static bool isIPad
	{
		get
		{
			bool isIPad = false;

			if(Application.isEditor)
				return false;
	
			return isIPad;
		}
	}

#endregion
}

#region Store Enums

public class StoreInfo
{
	public class ProductInfo
	{
		public int quantity;
		public float costDollar;
		public int costWon;
	}

	public enum ProductType
	{
		cash_1,
		cash_2,
		cash_3,
		gold_1,
		gold_2,
		gold_3,
		mineral,
		gas,
		food,
		star_1,
		star_2,
		star_3,

		max
	}

	/// <summary>
	/// Holds one entry per store index, and each itemID array has 12 IDs in ProductType order, so a
	/// ProductType cast to int indexes it directly.
	/// </summary>
	public static StoreProduct[] products = 
	{
		new StoreProduct
		{
			appID = "YOUR_APP_ID",
			itemID = new string[]
			{
				"01",
				"02",
				"00",

				"00",
				"00",
				"00",

				"00",
				"00",
				"00",

				"03",
				"04",
				"05"
			}
		},
		
		new StoreProduct
		{
			appID = "AAA",
			itemID = new string[]
			{
				"001",
				"002",
				"003",

				"004",
				"005",
				"006",

				"007",
				"008",
				"009",

				"010",
				"011",
				"012"
			}
		},

		new StoreProduct
		{
			appID = "AAA",
			itemID = new string[]
			{
				"001",
				"002",
				"003",

				"004",
				"005",
				"006",

				"007",
				"008",
				"009",

				"010",
				"011",
				"012"
			}
		},

		new StoreProduct
		{
			appID = "AAA",
			itemID = new string[]
			{
				"001",
				"002",
				"003",
				
				"004",
				"005",
				"006",
				
				"007",
				"008",
				"009",
				
				"010",
				"011",
				"012"
			}
		},
		
		new StoreProduct
		{
			appID = "AAA",
			itemID = new string[]
			{
				"001",
				"002",
				"003",
				
				"004",
				"005",
				"006",
				
				"007",
				"008",
				"009",
				
				"010",
				"011",
				"012"
			}
		},

		new StoreProduct
		{
			appID = "YOUR_APP_ID",
			itemID = new string[]
			{
				"cash001",
				"cash002",
				"cash003",
				
				"gold001",
				"gold002",
				"gold003",
				
				"mineral",
				"gas",
				"food",
				
				"star001",
				"star002",
				"star003"
			}
		}
	};
	
	/// <summary>
	/// Has one slot per ProductType (12), filled by LoadDefault in file order.
	/// </summary>
	public static ProductInfo[] info = new ProductInfo[(int)ProductType.max];
	
	public static bool alreadyLoad = false;
	
	/// <summary>
	/// Loads only once: alreadyLoad is set before decryption, so a failed decrypt is not retried.
	/// </summary>
	public static void LoadDefault()
	{
		if (alreadyLoad)
			return;
		
		alreadyLoad = true;
		
		TextAsset ta = ResourceManager.Load("GameData", "store_product", typeof(TextAsset)) as TextAsset;
		bool success = false;
		string decrypted = DataSecurity.Decrypt(ta.text, "YOUR_DATA_KEY", out success);
		if (!success)
		{
			Debug.LogError("Decrypt Error!!");
			return;
		}
		
		System.IO.StringReader sr = new System.IO.StringReader(decrypted);
		
		string s;
		int count = 0;
		while ((s=sr.ReadLine())!=null) {
			if (s.Trim().Length==0) continue;
			// Column 0 is skipped, and columns 1 to 3 give quantity, dollar cost and won cost; for
			// example, "x\t100\t0.99\t1100" gives 100, 0.99 and 1100.
			string[] str = s.Trim().Split('\t');
			if(str.Length > 1)
			{
				int index = 1;
				
				ProductInfo productInfo = new ProductInfo();
				
				productInfo.quantity = int.Parse(str[index++]);
				// The invariant culture makes the decimal point parse the same in every device
				// locale.
				productInfo.costDollar = float.Parse(str[index++], System.Globalization.CultureInfo.InvariantCulture);
				productInfo.costWon = int.Parse(str[index++]);
				
				StoreInfo.info[count] = productInfo;
				
				count++;
				
				// Lines after the twelfth product are ignored.
				if (count >= StoreInfo.info.Length) break;
			}
		}
	}
}
#endregion

public class StoreProduct
{
	public string appID;
	public string[] itemID;
}
