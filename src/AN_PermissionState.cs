/// <summary>
/// Two-member enum where the granted value is 0 and the denied value is minus one.
/// </summary>
public enum AN_PermissionState {
	PERMISSION_GRANTED = 0, PERMISSION_DENIED = -1
}
