/*
 * Four provider values numbered from 1, so the zero default names no member.
 */
using UnityEngine;

public enum AN_SoomlaSocialProvider  {
	FACEBOOK = 1,
	TWITTER = 2,
	GOOGLE = 3,
	INSTAGRAM = 4,
}
