/*
 * Declared in reverse, but the values run TODAY 0, WEEK 1 and ALL_TIME 2.
 */
using UnityEngine;

public enum GPBoardTimeSpan {
	ALL_TIME = 2, 
	WEEK = 1, 
	TODAY = 0
}
