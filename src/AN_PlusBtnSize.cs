/*
 * Four explicit size values numbered from zero to three, written in hex.
 */
using UnityEngine;

public enum AN_PlusBtnSize {
	SIZE_SMALL = 0x0,
	SIZE_MEDIUM = 0x1,
	SIZE_TALL = 0x2,
	SIZE_STANDARD = 0x3
}
