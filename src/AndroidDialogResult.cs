/*
 * Six dialog outcomes with implicit values 0 to 5 in declared order.
 */
using UnityEngine;

public enum AndroidDialogResult {
	YES, NO, RATED, REMIND, DECLINED, CLOSED
}
