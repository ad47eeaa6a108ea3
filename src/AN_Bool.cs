/*
 * Two-member enum whose implicit values are Yes = 0 and No = 1.
 */
using UnityEngine;


public enum AN_Bool {
	Yes,
	No
}
