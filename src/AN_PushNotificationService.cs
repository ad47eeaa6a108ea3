/*
 * Three-member enum with implicit values 0 to 2 in declared order.
 */
using UnityEngine;


public enum AN_PushNotificationService {
	Google,
	OneSignal,
	Parse
}
