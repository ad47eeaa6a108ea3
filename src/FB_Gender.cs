/*
 * Male is 1 and Female is 2, so the zero default names no member.
 */
using UnityEngine;



public enum FB_Gender {
	Male = 1, 
	Female = 2
}
