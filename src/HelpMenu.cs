/*
 * Runs a two-page help screen: each frame the scroll position sets the page label, the arrows move
 * one grid cell, and back or Escape plays the cloud move-in and then loads the start menu.
 */
using UnityEngine;

public class HelpMenu : MonoBehaviour {

	private enum State {
		START,
		LOAD_SCENE
	}
	private State state;
	
	private string menuToLoad;

	private int m_currentPage;
	private int m_numberOfPages;

	public UIGrid alignmentGrid;
	public GameObject scrollView;
	public UILabel pageNumberLabel;

	public Animation cloudBlende;
	
	// Use this for initialization
	void Start () {
	
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	
		m_numberOfPages = 2;
		m_currentPage = 1;
	
		state = State.START;
		
		cloudBlende.Play("MoveOut");
		
	}
	
	// Update is called once per frame
	void Update () {
	
		float x = -scrollView.transform.localPosition.x;
		
		// Rounds the scroll offset to the nearest page: with cellWidth 500 and x 300, (300 + 250)
		// / 500 truncates to 1, giving page 2.
		m_currentPage = (int)((x + alignmentGrid.cellWidth / 2.0) / alignmentGrid.cellWidth) + 1;
		pageNumberLabel.text = m_currentPage.ToString() + "/" + m_numberOfPages;
	
		if(state == State.LOAD_SCENE) {
			if(!cloudBlende.isPlaying) {
				Application.LoadLevel(menuToLoad);
			}
		}
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
			OnBack();
		}
	}
	
	public void OnBack() {
		// Ignored while the clouds animate, so repeated Escape presses do not restart the
		// transition.
		if(!cloudBlende.isPlaying) {
			AudioController.StopMusic(2.0f);
			
			menuToLoad = "StartMenu";		
			state = State.LOAD_SCENE;
			
			cloudBlende.Play("MoveIn");
		}
	}
	
	public void OnNextPage() {
	
		SpringPanel springPanel = scrollView.GetComponent<SpringPanel>();
	
		// Only steps forward from page 1, so repeated taps cannot scroll past the second page.
		if(m_currentPage == 1) {
			springPanel.target += new Vector3(-alignmentGrid.cellWidth, 0);
			springPanel.enabled = true;
		}
	
	}
	
	public void OnPreviousPage() {
	
		SpringPanel springPanel = scrollView.GetComponent<SpringPanel>();
	
		if(m_currentPage == 2) {
			springPanel.target += new Vector3(alignmentGrid.cellWidth, 0);
			springPanel.enabled = true;
		}
	
	}
}
