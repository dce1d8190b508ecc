// The address of WebComm's server (its command.aspx), as the web page hands it over with the account.
public class NetworkInfo
{
	public static string serverAddr = string.Empty;

	public static void SetServerAddr(string addr)
	{
		serverAddr = "http://" + addr + "/";
	}
}
