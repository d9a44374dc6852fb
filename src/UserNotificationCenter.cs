/*
 * Integer-backed enums mirroring iOS notification action settings: behavior (default or text
 * input), context (default or minimal) and activation mode (foreground or background).
 */
using UnityEngine;

public enum UIUserNotificationActionBehavior : int
{
	UIUserNotificationActionBehaviorDefault = 0,
	UIUserNotificationActionBehaviorTextInput = 1,
}


public enum UIUserNotificationActionContext : int
{
	UIUserNotificationActionContextDefault = 0,
	UIUserNotificationActionContextMinimal = 1,
}


public enum UIUserNotificationActivationMode : int
{
	UIUserNotificationActivationModeForeground = 0,
	UIUserNotificationActivationModeBackground = 1,
}
