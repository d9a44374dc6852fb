using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own manager of its local notifications (live-event reminder, test pushes), which
/// also keeps the platform's part: there is no device here, so the scheduled notifications are
/// kept in ScheduledNotifications, one per id, as the device's notification list would hold them.
/// </summary>
public class PushNotificationsManager : MonoBehaviour
{
	public class LocalNotification
	{
		public LocalPushNotificationIds Id;
		public DateTime FireTime;
		public string Body;
	}

	static PushNotificationsManager instance;
	public static PushNotificationsManager Instance
	{
		get
		{
			// Created on first use and kept across scenes.
			if (instance == null)
			{
				GameObject managerObject = new GameObject("PushNotificationsManager");
				instance = managerObject.AddComponent<PushNotificationsManager>();
				DontDestroyOnLoad(managerObject);
			}
			return instance;
		}
	}

	private List<LocalNotification> scheduledNotifications = new List<LocalNotification>();
	public List<LocalNotification> ScheduledNotifications { get { return scheduledNotifications; } }

	void Awake()
	{
		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	// The player allows notifications (daily reward tutorial); there is no device to tell.
	public void Register()
	{
	}

	/// <summary>
	/// A notification scheduled again with the same id replaces the pending one.
	/// </summary>
	public void ScheduleLocalNotification(LocalPushNotificationIds id, TimeSpan delay, string title, string body)
	{
		scheduledNotifications.RemoveAll(x => x.Id == id);
		scheduledNotifications.Add(new LocalNotification()
		{
			Id = id,
			FireTime = DateTime.UtcNow + delay,
			Body = body
		});
		Debug.Log("PushNotificationsManager: " + id + " scheduled in " + (int)delay.TotalSeconds + " s: " + title + " - " + body);
	}
}
