/*
 * Three explicit values, none, bubble and inline, numbered zero to two in hex.
 */
using UnityEngine;

public enum AN_PlusBtnAnnotation {
	ANNOTATION_NONE = 0x0,
	ANNOTATION_BUBBLE = 0x1,
	ANNOTATION_INLINE = 0x2

}
