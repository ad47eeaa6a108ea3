/*
 * Twelve months with implicit values, so JANUARY is 0 and DECEMBER is 11.
 */
using UnityEngine;

public enum AndroidMonth {
	JANUARY, FEBRUARY, MARCH, APRIL, MAY, JUNE, JULY, AUGUST, SEPTEMBER, OCTOBER, NOVEMBER, DECEMBER
}
