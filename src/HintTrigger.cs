using UnityEngine;

public class HintTrigger : MonoBehaviour 
{
	UILabel m_label;
	HintTag m_hintTag;
	
	// The text that is displayed once this is triggered
	public 	string 				textToDisplay;
	public 	Transform 			hintTextAnchor;
	
	// Reset hints that are visible, so you only ever see one
	private LevelManagement levelManagement;
	
	private void Start()
	{
		// Needs objects named LevelManagement and a HintTag with UILabel in the scene at start, or
		// Start throws.
		levelManagement = GameObject.Find("LevelManagement").GetComponent<LevelManagement>();
		m_hintTag 		= GameObject.FindObjectOfType<HintTag>();
		m_label 		= m_hintTag.GetComponent<UILabel>();
	}
	
	private void SetText()
	{		
		// The single shared hint label is moved to this trigger's anchor, so the latest hint
		// replaces earlier ones.
		m_hintTag.GetComponent<UIFollowTarget>().Init(hintTextAnchor);
		// textToDisplay is a localization key, not the shown text.
		m_label.text = Localization.Get(textToDisplay);
	}
	
	private void OnTriggerEnter(Collider other) 
	{
		if(Helper.IsPlayer(other.gameObject))
		{
			// Clear all hints that are currently showing.
			levelManagement.ClearHints();
			
			SetText();
		}
	}
}
