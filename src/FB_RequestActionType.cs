/*
 * Four action values numbered 0 to 3 implicitly, with Undefined last at 3.
 */
using UnityEngine;

public enum FB_RequestActionType {
	Send,
	AskFor,
	Turn,
	Undefined
}
