using UnityEngine;

/// <summary>
/// Dampened object following. Attach to a panel that has clipping enabled.
/// </summary>

[AddComponentMenu("NGUI/Examples/Follow Target")]
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;

	// there isnt a time when this is called and also has data from the unity editor,
	// so will do it after initialization
	public bool isInit = false;

	Transform mTrans;
	Camera mGameCamera;
	Camera mUICamera;

	void Awake ()
	{
		mTrans = transform;
	}

	/// <summary>
	/// A null target leaves isInit false, so Update does nothing until Init is called again with a
	/// target.
	/// </summary>
	public void Init(Transform _input)
	{
		target = _input;

		if(target == null)
		{
			isInit = false;
			return;
		}

		mGameCamera = NGUITools.FindCameraForLayer(target.gameObject.layer);
		mUICamera = NGUITools.FindCameraForLayer(gameObject.layer);

		isInit = true;
	}
	
	// Update is called once per frame
	void Update()
	{
		if(!isInit)
			return;

		// Projects the target through the game camera's viewport onto the UI camera's world space.
		Vector3 pos = mGameCamera.WorldToViewportPoint(target.position);
		transform.position = mUICamera.ViewportToWorldPoint(pos);


		// do this after finding the position, otherwise it can cause jittering
		pos = mTrans.localPosition;
		// Snaps to whole units, e.g. 12.6 becomes 13; z is forced to 0.
		pos.x = Mathf.RoundToInt(pos.x);
		pos.y = Mathf.RoundToInt(pos.y);
		pos.z = 0f;
		mTrans.localPosition = pos;
	}
}
