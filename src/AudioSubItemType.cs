/*
 * Two-member enum with implicit values Clip = 0 and Item = 1.
 */
using UnityEngine;

public enum AudioSubItemType {
	Clip, Item
}
