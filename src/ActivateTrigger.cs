/*
 * Shows or hides linked mesh renderers when the player enters this trigger; the deactivating kind
 * also hides them and blanks the hint label.
 */
using UnityEngine;

public class ActivateTrigger : MonoBehaviour {

	public TriggerType triggerType = TriggerType.ACTIVATE;

	UILabel m_label;
	HintTag m_hintTag;
	bool isVisible = false;

	public MeshRenderer[] meshesLinked;

	void Start () 
	{
		// Meshes start hidden, and the hint label is fetched once here so a deactivating trigger
		// can clear it on entry.
		m_hintTag = FindObjectOfType<HintTag> ();
		m_label = m_hintTag.GetComponent<UILabel> ();
		SetActive (false);
	}

	public void SetActive(bool _input)
	{
		for (int i =0; i < meshesLinked.Length; i++) {
			meshesLinked[i].renderer.enabled = _input;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(Helper.IsPlayer(other.gameObject))
		{
			if(triggerType == TriggerType.ACTIVATE)
			{
				SetActive(true);
			}
			else{
				SetActive(false);
				m_label.text = string.Empty;
			}
		}
	}

	void OnDrawGizmos()
	{
		// Red lines mark deactivating triggers in the editor.
		if(triggerType == TriggerType.DEACTIVATE)
			Gizmos.color = Color.red;

		for (int i = 0; i < meshesLinked.Length; i++) {
			Gizmos.DrawLine(transform.position, meshesLinked[i].transform.position);
		}
	}
	
	public enum TriggerType
	{
		ACTIVATE = 0,
		DEACTIVATE
	}
}
