/*
 * Four explicit states numbered 0 to 3; StartMenu checks each frame for STATE_CONNECTED.
 */
using UnityEngine;

public enum GPConnectionState {
	STATE_UNCONFIGURED = 0,
	STATE_DISCONNECTED = 1,
	STATE_CONNECTING = 2,
	STATE_CONNECTED = 3
}
