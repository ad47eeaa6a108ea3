using UnityEngine;
using System.Collections;

public class CreditsMenu : MonoBehaviour {

	enum State {
		START,
		LOAD_SCENE
	}
	private State state;

	public GameObject websiteButton;
	public GameObject facebookButton;

	public Animation cloudBlende;

	private string menuToLoad;

	public float creditsLength = 5.0f;

	// Use this for initialization
	void Start () {
	
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
	
		state = State.START;
	
		cloudBlende.Play("MoveOut");
		
		#if UNITY_IPHONE
		if(websiteButton) {
			websiteButton.SetActive(false);
		}
		
		if(facebookButton) {
			facebookButton.SetActive(false);
		}
		
		#endif

		StartCoroutine("YieldLoad");
	}
	
	// Update is called once per frame
	void Update () {
		
		if(UICamera.isOverUI) {
			return;
		}
		
		if(state == State.START) {
			if(Input.GetButtonDown("Fire1")) {
				OnFinished();
			}
		} else if(state == State.LOAD_SCENE) {
			if(!cloudBlende.isPlaying) {
				Application.LoadLevel(menuToLoad);
			}
		}
		
		if(Input.GetKeyUp(KeyCode.Escape)) {
			OnFinished();
		}
	}
	
	IEnumerator YieldLoad() {
	
		yield return new WaitForSeconds(creditsLength);
	
		OnFinished();
	}
	
	public void OnFinished() {
	
		if(!cloudBlende.isPlaying) {
			AudioController.StopMusic(2.0f);
			
			menuToLoad = "StartMenu";		
			state = State.LOAD_SCENE;
			
			cloudBlende.Play("MoveIn");
		}
	}
}
