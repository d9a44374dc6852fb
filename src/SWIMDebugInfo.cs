/*
 * Plain holder for account, device, connection and server details plus a log list, which starts
 * empty rather than null.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// For Swrve Internal Use
public class SWIMDebugInfo
{
	public string UDID;
	public int AccountID;
	public string DeviceID;
	public string CarrierID;
	public DateTime ServerTime;
	public string SWIMConnectionState;
	public string LastSWIMSocialEvent;
	public string EnvironmentType;
	public string ServerAddress;
	public int ServerPort;
	public int MaxLogMessageCount;
	public List<string> SWIMLog = new List<string> ();	
}
