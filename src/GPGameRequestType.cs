/*
 * Gift is 1 and wish is 2, so the zero default names no member.
 */
using UnityEngine;

public enum GPGameRequestType {
	TYPE_GIFT = 1,
	TYPE_WISH = 2
}
