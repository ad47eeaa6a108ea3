/*
 * GET is set to 0, and POST and DELETE follow as 1 and 2.
 */
using UnityEngine;

public enum FB_HttpMethod {
	GET = 0, 
	POST, 
	DELETE
}
