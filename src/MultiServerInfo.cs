/*
 * Keeps the World War server list and the connection-test state in static fields that the whole
 * game shares. ResetServer points MasterServer at the first filled slot, or sets serverError when
 * every slot is empty. CheckConnection reads that flag, so ResetServer has to run before it;
 * ResetCheckConnection clears the test flags before a new test.
 */
using UnityEngine;
using System.Collections;

// The World War game servers that the version answer lists, the master server picked from them, and the test of this device's connection.
public class MultiServerInfo
{
	public const int maxServer = 8;
	
	public static string[] serverAddr = new string[maxServer];
	public static int[] serverPort = new int[maxServer];
	
	public static int[] levelGrade = MakeLevelGrade();
	
	public static bool useNat = false;
	public static bool useProxy = false;
	public static bool doneTesting = false;
	public static bool serverError = false;
	public static bool testError = false;
	
	public static bool networkServerProxy = false;
	public static string networkServerIp = string.Empty;
	public static int networkServerPort = 0;
	public static HostData networkHost = null;
	
	static int[] MakeLevelGrade()
	{
		int[] grade = new int[HeroLevel.maxLevel + 1];
		for(int level = 1; level <= HeroLevel.maxLevel; level++)
		{
			// Each grade covers eleven hero levels: levels 1 to 11 give 0 and 12 to 22 give 1.
			// Index 0 is never set and stays 0.
			grade[level] = (level - 1) / 11;
		}
		return grade;
	}
	
	public static void ResetServer()
	{
		serverError = true;
		for(int i = 0; i < maxServer; i++)
		{
			if(!string.IsNullOrEmpty(serverAddr[i]))
			{
				MasterServer.ipAddress = serverAddr[i];
				MasterServer.port = serverPort[i];
				serverError = false;
				break;
			}
		}
	}
	
	public static void ResetCheckConnection()
	{
		useNat = false;
		useProxy = false;
		testError = false;
		doneTesting = false;
	}
	
	public static void CheckConnection()
	{
		if(serverError)
		{
			doneTesting = true;
			return;
		}
		// NAT is needed only when Network finds no public address; on a server error useNat keeps
		// its value.
		useNat = !Network.HavePublicAddress();
		doneTesting = true;
	}
}
