/*
 * Starts legacy Unity networking: Start calls Connect, which sets the master server and starts
 * CheckForServer. That coroutine requests the host list and, after two seconds, reads it once. It
 * joins the first listed host if there is one. Otherwise it creates a room, waits in half-second
 * steps for a client to connect, then starts PlaySync.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MultiHost : MonoBehaviour
{
	void Start ()
	{
		Connect();
	}
	
	public void Connect()
	{        
        MasterServer.port = 23466;
		MasterServer.ipAddress = "127.0.0.1";
		
        StartCoroutine("CheckForServer");        
	}
	
	public void CreateRoom()
	{
		// True if behind NAT or Firewall
        bool isbehindNat = !Network.HavePublicAddress();

        // Allows two connections on port 25001 and uses NAT punchthrough when the machine has no
        // public address.
        Network.InitializeServer(2, 25001, isbehindNat);

        MasterServer.RegisterHost("ZombieMaster", "Hi. Hellow!!", "Come on..");
		
		Debug.Log ("CreateRoom");
	}
	
	IEnumerator CheckForServer()
    {
        MasterServer.ClearHostList();
        MasterServer.RequestHostList("ZombieMaster");
     
        while(true)
        {
            yield return new WaitForSeconds(2.0f);
            HostData[] data = MasterServer.PollHostList();
			
            if(data.Length>0)
            {
                // 서버방이 있다면, 접속을 시도한다
                NetworkConnectionError neerr = Network.Connect(data[0]);
                if (neerr == NetworkConnectionError.NoError)
                {
					Debug.Log ("Join");
                }
                else
                {
                    Debug.Log(neerr);
                }

                break;
            }
            else
            {
                //방생성
                CreateRoom();
				// Only waits for the first incoming connection, then hands over to PlaySync.
				while(true)
				{
					Debug.Log ("Network.connections " + Network.connections.Length);
                    if(Network.connections.Length>0)
					{
						StartCoroutine("PlaySync");	
						break;					
					}
					yield return new WaitForSeconds(0.5f);
				}

                break;
            }
        }	
	}
	
	IEnumerator PlaySync()
	{
        string str = "Sample!!!";
		// AllBuffered also delivers the call to peers that connect later; Test just logs the
		// string on each peer.
		networkView.RPC ("Test",RPCMode.AllBuffered, str);
		
		yield break;
	}
	
	[RPC]
	void Test(string str)
	{
		Debug.Log (str);
	}
}
