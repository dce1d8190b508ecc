/*
 * Holds player data as named string values, tracks which ones changed and exchanges them with a
 * web server through encrypted form posts. AddValue overloads build tab-terminated values with
 * arrays joined by a vertical bar, and the Get*Array helpers parse them back. Init must create the
 * persistent webComm instance before Save, Load or the account calls run, because those coroutines
 * run on it. Load replaces the local store with the server's values and marks them unchanged. Save
 * sends only changed values and clears their flags when the server reports success.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WebComm : MonoBehaviour
{
	/// <summary>
	/// One named value; changed means Save still has to send it.
	/// </summary>
	public class CommData
	{
		public bool changed = false;
		public string strName = string.Empty;
		public string strValue = string.Empty;
	}
	
	public const int cmdSetPlayData = 200;
	public const int cmdGetPlayData = 201;
	
	public const int resultSuccess = 0;
	public const int resultError = 1;
	
	public const string splitLine = "\n";
	public const string splitTab = "\t";
	public const string splitArray = "|";
	
	public bool isLoading = false;
	public bool isError = false;
	public bool isSaving = false;
	public bool isPaying;
	public bool iSPaySuccess;
	public static WebComm webComm = null;
	
	public static bool isAccount = false;
	public static long useridx = 0;
	public static int passkey = 0;
	
	/// <summary>
	/// Static store shared by every caller; FindData returns the first entry whose name matches
	/// exactly.
	/// </summary>
	public static List<CommData> dataList = new List<CommData>();
	
	public static string hostUrl
	{
		get
		{
			return NetworkInfo.serverAddr + "command.aspx";
		}
	}

	/// <summary>
	/// Appends the value and a tab, so consecutive calls build a tab-separated record.
	/// </summary>
	public static string AddValue(string strValue, long newValue)
	{
		return strValue + newValue + splitTab;
	}
	
	public static string AddValue(string strValue, int newValue)
	{
		return strValue + newValue + splitTab;
	}
	
	public static string AddValue(string strValue, float newValue)
	{
		return strValue + newValue + splitTab;
	}
	
	public static string AddValue(string strValue, string newValue)
	{
		return strValue + newValue + splitTab;
	}
	
	/// <summary>
	/// Booleans are written as 1 or 0.
	/// </summary>
	public static string AddValue(string strValue, bool newValue)
	{
		return strValue + (newValue ? 1 : 0) + splitTab;
	}
   
    /// <summary>
    /// Elements are joined with a vertical bar and the array ends with a tab: {1, 2, 3} gives
    /// "1|2|3\t", and an empty array gives just a tab.
    /// </summary>
    public static string AddValue(string strValue, long[] newValue)
    {
        string temp = strValue;
        for (int i = 0; i < newValue.Length; i++)
            temp = temp + newValue[i] + (i < newValue.Length - 1 ? splitArray : string.Empty);
        temp = temp + splitTab;
        return temp;
    }

    public static string AddValue(string strValue, int[] newValue)
    {
        string temp = strValue;
        for (int i = 0; i < newValue.Length; i++)
            temp = temp + newValue[i] + (i < newValue.Length - 1 ? splitArray : string.Empty);
        temp = temp + splitTab;
        return temp;
    }

    public static string AddValue(string strValue, float[] newValue)
    {
        string temp = strValue;
        for (int i = 0; i < newValue.Length; i++)
            temp = temp + newValue[i] + (i < newValue.Length - 1 ? splitArray : string.Empty);
        temp = temp + splitTab;
        return temp;
    }

    public static string AddValue(string strValue, bool[] newValue)
    {
        string temp = strValue;
        for (int i = 0; i < newValue.Length; i++)
            temp = temp + (newValue[i] ? 1 : 0) + (i < newValue.Length - 1 ? splitArray : string.Empty);
        temp = temp + splitTab;
        return temp;
    }
 	
    /// <summary>
    /// Splits on the vertical bar and keeps only entries that parse, so "1|x|3" gives {1, 3} and an
    /// empty string gives an empty array.
    /// </summary>
    public static int[] GetIntArray(string data)
    {
        string[] strArray = data.Split(splitArray[0]);

        List<int> list = new List<int>();
        for (int i = 0; i < strArray.Length; i++)
        {
            int temp;
            if (int.TryParse(strArray[i], out temp))
                list.Add(temp);
        }

        return list.ToArray();
    }

    public static long[] GetLongArray(string data)
    {
        string[] strArray = data.Split(splitArray[0]);

        List<long> list = new List<long>();
        for (int i = 0; i < strArray.Length; i++)
        {
            long temp;
            if (long.TryParse(strArray[i], out temp))
                list.Add(temp);
        }

        return list.ToArray();
    }

    public static float[] GetFloatArray(string data)
    {
        string[] strArray = data.Split(splitArray[0]);

        List<float> list = new List<float>();
        for (int i = 0; i < strArray.Length; i++)
        {
            float temp;
            if (float.TryParse(strArray[i], out temp))
                list.Add(temp);
        }

        return list.ToArray();
    }

    /// <summary>
    /// An integer entry of 1 becomes true and any other integer becomes false; entries that are not
    /// integers are dropped.
    /// </summary>
    public static bool[] GetBoolArray(string data)
    {
        string[] strArray = data.Split(splitArray[0]);

        List<bool> list = new List<bool>();
        for (int i = 0; i < strArray.Length; i++)
        {
            int temp;
            if (int.TryParse(strArray[i], out temp))
                list.Add(temp == 1 ? true : false);
        }

        return list.ToArray();
    }
	
	/// <summary>
	/// A new name is added and flagged as changed. An existing name is flagged only when its value
	/// actually differs, so setting the same value leaves its flag as it was.
	/// </summary>
	public static CommData SetData(string strName, string strValue)
	{
		CommData data = FindData(strName);

		if (data == null)
		{
			data = new CommData();
			dataList.Add(data);

			data.strName = strName;
			data.strValue = strValue;
			data.changed = true;
		}
		else
		{
			if (!data.strValue.Equals(strValue))
			{
				data.strValue = strValue;
				data.changed = true;
			}
		}

		return data;
	}
	
	/// <summary>
	/// Returns an empty string for an unknown name, the same result as for a stored empty value.
	/// </summary>
	public static string GetData(string strName)
	{
    	CommData data = FindData(strName);

		if (data != null)
			return data.strValue;

		return string.Empty;
	}
	
	private static CommData FindData(string name)
	{
    	return dataList.Find(delegate(CommData commData) 
		{
        	return commData.strName.Equals(name);
     	});
  	}
   
  	public static void ClearData()
  	{
    	dataList = new List<CommData>();
  	}

	/// <summary>
	/// The host object survives scene loads, so the store and its coroutines keep running across
	/// scenes.
	/// </summary>
	public static void Init()
	{
		GameObject content = new GameObject("WebContent");
		DontDestroyOnLoad(content);
		webComm = content.AddComponent<WebComm>();
	}
	
	/// <summary>
	/// In the editor a fixed account is set directly. In a build the page's SetAccount function is
	/// called, and isAccount becomes true only when SetUserKey runs later.
	/// </summary>
	public void GetAccountFromWeb()
	{
		if (Application.isEditor)
		{
			useridx = 100000;
			passkey = 0;
			NetworkInfo.SetServerAddr("203.0.113.24");
			isAccount = true;
		}
		else
		{
			Application.ExternalCall("SetAccount");
		}
	}
	
	/// <summary>
	/// Expects the decoded text to hold user index, passkey and server address separated by tabs.
	/// Fewer fields or non-numeric values throw before isAccount is set.
	/// </summary>
	public void SetUserKey(string param)
	{
		param = AlphaCrypto.Crypto.Decode(cryptoKey, param);

        string[] paramList = param.Split('\t');
        string tempUserIdx = paramList[0];
        string tempPassKey = paramList[1];
		string tempServerInfo = paramList[2];
		
		useridx = long.Parse(tempUserIdx);
		passkey = int.Parse(tempPassKey);
        NetworkInfo.SetServerAddr(tempServerInfo);
		
		isAccount = true;
	}
	
	public void ExecutePayment(GoodsType goodsType)
	{
		isPaying = true;
		// The goods code is picked by the enum's position, so GoodsType and goodsCode must stay in
		// the same order.
		Application.ExternalCall("GoPayFrame", goodsCode[(int)goodsType]);
	}
	
	public void PaymentResult(string result)
	{
		isPaying = false;
		// Only the exact text Success counts as a successful payment.
		iSPaySuccess = result.Equals("Success");
	}
	
	private const string cryptoKey = "YOUR_CRYPTO_KEY_32BYTES_________";
	public enum GoodsType
	{
		gemA,
		gemB,
		goldA,
		goldB,
		cmdPtsA,
		cmdPtsB,
	}
  	public static string[] goodsCode =
	{
	    "100010001",
		"100010002",
		"100010003",
		"100010004",
		"100010005",
		"100010006",
	};
	
  	public static void Save()
  	{
		webComm.StartCoroutine("WaitForSave");
	}
	
	/// <summary>
	/// Polls every 0.1 s until no other save is running, then holds the isSaving lock until the
	/// end, so saves never overlap.
	/// </summary>
	private IEnumerator WaitForSave()
	{
		while (isSaving)
			yield return new WaitForSeconds(0.1f);

	    isSaving = true;	// lock

    	string sendData = string.Empty;
		// Request lines are a random number with the command code, then useridx and passkey, then
		// one name-tab-value line for each changed entry. The whole text is encrypted and posted
		// as the data field.
		sendData += Random.Range(10000, 99999) + splitTab + cmdSetPlayData + splitLine;
    	sendData += "useridx" + splitTab + useridx + splitLine;
    	sendData += "passkey" + splitTab + passkey + splitLine;
		  
		int chgCount = 0;
		List<CommData> sentList = new List<CommData>();
		List<string> sentValues = new List<string>();
	    foreach (CommData dt in dataList)
	    {
	    	if (dt.changed)
	      	{
	        	sendData += dt.strName + splitTab + dt.strValue + splitLine;
				sentList.Add(dt);
				sentValues.Add(dt.strValue);
				chgCount++;
	      	}
	    }

		// When nothing has changed, no request is sent and the lock is released.
		if (chgCount == 0)
		{
			isSaving = false;
			yield break;      	
		}

	    sendData = AlphaCrypto.Crypto.Encode(cryptoKey, sendData);	

	    WWWForm webForm = new WWWForm();
	    webForm.AddField("data", sendData);
	
	    WWW web = new WWW(hostUrl, webForm);

	    yield return web;

		int result = resultError;
		string allycode = string.Empty;

    	if (web.error == null)
    	{
    		string recvStr = web.text;

			try
      		{
				recvStr = AlphaCrypto.Crypto.Decode(cryptoKey, recvStr);
				
        		string[] param = recvStr.Split(splitLine[0]);
				string[] fields = param[0].Split(splitTab[0]);
				
				// The result code is the second tab-separated field of the first response line.
				result = int.Parse(fields[1]);
				
				if (result == resultSuccess)
				{
					for (int i = 0; i < sentList.Count; i++)
					{
						// A value that was changed again while the request was in flight no longer
						// matches what was sent, so it stays flagged for the next save.
						if (sentList[i].strValue.Equals(sentValues[i]))
						{
							sentList[i].changed = false;
						}
					}
				}
      		}
      		catch
      		{}
    	}
	  
		// Network errors and failures to decode or parse all leave result at resultError, so they
		// are reported the same way.
		if (result != resultSuccess)
	    {
			isError = true;
			ProcBase.ShowMsg(StringContent.msgConnectFail, false);
	    }
		
		isSaving = false;	// unlock
	}

  	public static void Load()
  	{
		webComm.StartCoroutine("WaitForLoad");
	}
   
	/// <summary>
	/// The local store is emptied before the request, so unsent changes are lost and a failed load
	/// leaves the store empty.
	/// </summary>
	private IEnumerator WaitForLoad()
	{
		isLoading = true;

    	dataList.Clear();
		
    	string sendData = string.Empty;
		sendData += Random.Range(10000, 99999) + splitTab + cmdGetPlayData + splitLine;
    	sendData += "useridx" + splitTab + useridx + splitLine;
    	sendData += "passkey" + splitTab + passkey + splitLine;
	
	   	sendData = AlphaCrypto.Crypto.Encode(cryptoKey, sendData);
	
	    WWWForm webForm = new WWWForm();
	    webForm.AddField("data", sendData);
	
	    WWW web = new WWW(hostUrl, webForm);
		
    	yield return web;
	    
		int result = resultError;
		string allycode = string.Empty;

    	if (web.error == null)
    	{
    		string recvStr = web.text;

      		try
      		{
				recvStr = AlphaCrypto.Crypto.Decode(cryptoKey, recvStr);
        		string[] param = recvStr.Split(splitLine[0]);

		        string[] fields = param[0].Split(splitTab[0]);
		        result = int.Parse(fields[1]);

				if (result == resultSuccess)
				{
			    	for (int i = 1; i < param.Length; i++)
			    	{
				  		if (param[i].Length == 0)
				    		continue;	// Last line
			        	
						// Each data line splits at its first tab, so a value may itself contain
						// tabs. A line without a tab throws, and the load counts as failed.
						int outOffset = param[i].IndexOf(splitTab[0]);
	
						string strName = param[i].Substring(0, outOffset);
						string strValue = param[i].Substring(outOffset + 1);

						CommData befData = SetData(strName, strValue);
						// Loaded values match the server's, so they are marked unchanged.
						befData.changed = false;
					}
				}
				
				// Cleared only after a clean parse; a parsed response with a failing result code
				// is still marked as an error below.
				isError = false;
      		}
      		catch
      		{
      			isError = true;
      		}
    	}

    	if (result != resultSuccess)
    	{
			isError = true;
    	}

    	isLoading = false;
	}
}
