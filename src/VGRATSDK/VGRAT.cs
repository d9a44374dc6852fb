/*
 * Exposes a static API for initialization, listener registration, logging, analytics events and
 * screenshot settings whose bodies do nothing, so calls have no effect and may come in any order,
 * with or without Initialize.
 */
using UnityEngine;
using System;

namespace VGRATSDK
{
	public static class VGRAT
	{
		/// <summary>
		/// Declared as a static field rather than a const, so other code reads it at run time and
		/// may reassign it.
		/// </summary>
		public static string VERSION = "2.2.3";
		
		public static void Initialize(string GameName, string GameRevision)
		{
		}
		
		public static void RegisterExecCommandListener(ExecCommandCallback Callback)
		{
		}
		
		public static void UnregisterExecCommandListener(ExecCommandCallback Callback)
		{
		}
		
		public static void RegisterGetScreenInfoListener(GetScreenInfoCallback Callback)
		{
		}
		
		public static void UnregisterGetScreenInfoListener(GetScreenInfoCallback Callback)
		{
		}
		
		public static void AddLog(LogLevel Level, string Message)
		{
		}
		
		public static void AddLogFormat(LogLevel Level, string Format, params object[] args)
		{
		}
		
		public static void RegisterGetPlayerProfileListener(GetPlayerProfileCallback Callback)
		{
		}
		
		public static void UnregisterGetPlayerProfileListener(GetPlayerProfileCallback Callback)
		{
		}
		
		public static AnalyticsEvent AddEvent(string EventName)
		{
			// Returns the same AnalyticsEvent.NullEvent for every name, including null or empty
			// ones.
			return AnalyticsEvent.NullEvent;
		}
		
		public static bool IsInitialized
		{
			// Stays false even after Initialize, because Initialize stores nothing.
			get { return false; }
		}

	    public static void SetAndroidScreenshotType(ScreenshotType Type)
	    {
	        
	    }
	}
}
