// The cipher of WebComm's command.aspx traffic and account hand-over: the project's Rijndael-hex coding.
public class AlphaCrypto
{
	public class Crypto : global::Crypto.CryptoRijndaelHex
	{
	}
}
