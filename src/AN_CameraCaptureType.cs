/*
 * Two-member enum with implicit values Thumbnail = 0 and FullSizePhoto = 1.
 */
using UnityEngine;

public enum AN_CameraCaptureType {
	Thumbnail,
	FullSizePhoto
}
