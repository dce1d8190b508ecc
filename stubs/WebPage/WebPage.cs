using Crypto;
using UnityEngine;

// Stand-in for the web page that hosts the game's web build (its script functions, which Application.ExternalCall
// reaches by name). The page's player is signed in as one account: asked for it, the page hands it to the game's
// "WebContent" object as WebComm.SetUserKey expects, "useridx \t passkey \t server address" ciphered with WebComm's
// key. The server address is a host name; http_proxy leads the game to the server stand-in.
public class WebPage
{
	public const string cryptoKey = "YOUR_CRYPTO_KEY_32BYTES_________";	// WebComm.cryptoKey
	public const string useridx = "100000";
	public const string passkey = "0";
	public const string serverAddr = "web.gameservice.example";

	public static void SetAccount()
	{
		GameObject.Find("WebContent").SendMessage("SetUserKey", CryptoRijndaelHex.Encode(cryptoKey, useridx + "\t" + passkey + "\t" + serverAddr));
	}
}
