using UnityEngine;
using System.Collections.Generic;
using System;

public class BuyLevelPack : MonoBehaviour
{
	public static string menuToLoad = "StartMenu";
	enum State{
		START,
		LOAD_SCENE,
	};
	private State state;
	
	private static bool IsConnected;

	public UILabel  NextPriceLabel;
	public UILabel CompletePriceLabel;
	public UILabel ThanksLabel;

	public GameObject BuyNextButton;
	public GameObject BuyCompleteButton;

		
	public Animation cloudBlende;
	
	private static Dictionary<string, int> py;
	private void Start () 
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		#if UNITY_ANDROID
		AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
		CompletePriceLabel.text = BillingManager.GetLocalizedPrice ("iap_complete_secret_of_the_wind");
		
		if(BillingManager.IsPurchased("iap_world_2")){
			DisableCompleteBuyButton();
		}
		
		if(!BillingManager.IsPurchased("iap_world_2")){
			NextPriceLabel.text = BillingManager.GetLocalizedPrice ("iap_world_2");
			if(BillingManager.HasSneakPeak2()){
				UnlockSneakPeak();
			}
		}
		else if(!BillingManager.IsPurchased("iap_world_3")){
			NextPriceLabel.text = BillingManager.GetLocalizedPrice ("iap_world_3");
			if(BillingManager.HasSneakPeak3()){
				UnlockSneakPeak();
			}
		}
		else if(!BillingManager.IsPurchased("iap_world_4")){
			NextPriceLabel.text = BillingManager.GetLocalizedPrice ("iap_world_4");
			if(BillingManager.HasSneakPeak4()){
				UnlockSneakPeak();
			}
		}
		state = State.START;
		cloudBlende.Play ("MoveOut");

		#endif

	}

	void Update(){
		if(state == State.LOAD_SCENE){
			if(!cloudBlende.isPlaying){
				Application.LoadLevel (menuToLoad);
				
			}
		}
		if(Input.GetKeyUp (KeyCode.Escape)){
			OnBack();
		}
	}
	
	public void OnBack()
	{
		#if UNITY_ANDROID
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnProductPurchased;
		#endif
		AudioController.StopMusic(2f);
		state = State.LOAD_SCENE;
		cloudBlende.Play ("MoveIn");
	}
	
	public void OnShare()
	{
	}
	
	public void OnBuyNext()
	{
		#if UNITY_ANDROID
		if(!BillingManager.IsPurchased("iap_world_2")){
			BillingManager.Purchase("iap_world_2");
		}
		else if(!BillingManager.IsPurchased("iap_world_3")){
			BillingManager.Purchase("iap_world_3");
		}
		else if(!BillingManager.IsPurchased("iap_world_4")){
			BillingManager.Purchase("iap_world_4");
		}
		#endif
	}
	
	public void OnBuyComplete()
	{
		#if UNITY_ANDROID
		BillingManager.Purchase("iap_complete_secret_of_the_wind");
		#endif
	}

	private void OnProductPurchased(BillingResult result) {
		if (result.isSuccess) {
			OnProcessingPurchasedProduct (result.purchase);
		}
	}

	void DisableSneakPeakButton(){
	}
	
	void DisableCompleteBuyButton(){
		BuyCompleteButton.transform.GetChild(0).GetComponent<UILabel>().color = Color.gray;
		BuyCompleteButton.transform.GetChild(1).GetComponent<UILabel>().color = Color.gray;
		BuyCompleteButton.GetComponent<UIButton>().enabled = false;
		BuyCompleteButton.GetComponent<UIButtonScale>().enabled = false;
		BuyCompleteButton.GetComponent<UISprite>().spriteName = "LevelPack_BuyButton_Inactive";
	}
	
	void DisableButtonsAndThanks(){
		DisableCompleteBuyButton();
		
		BuyNextButton.transform.GetChild(0).GetComponent<UILabel>().color = Color.gray;
		BuyNextButton.transform.GetChild(1).GetComponent<UILabel>().color = Color.gray;
		BuyNextButton.GetComponent<UIButton>().enabled = false;
		BuyNextButton.GetComponent<UIButtonScale>().enabled = false;
		BuyNextButton.GetComponent<UISprite>().spriteName = "LevelPack_BuyButton_Inactive";
		
		DisableSneakPeakButton();
		
		ThanksLabel.text = Localization.Get("Buy_BoughtFeedback");
	}
	
	void UnlockComplete(){
		DisableButtonsAndThanks();
		OnBack();
	}
	void UnlockNext(){
		DisableButtonsAndThanks();
		OnBack();
	}
	
	
	void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
		
		PlayerPrefs.SetInt(purchase.SKU, 1);
		PlayerPrefs.Save();
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
		switch(purchase.SKU) {
			
		case "iap_complete_secret_of_the_wind":
			// Unlock the complete world since he bought it
			menuToLoad = "WorldSelectMenu";
			UnlockComplete();
			
			break;
			
		case "iap_world_2":
			menuToLoad = "LevelselectPlayground";
			UnlockNext();
			break;
			
		case "iap_world_3":
			menuToLoad = "LevelselectDocuments";
			UnlockNext();
			break;
		case "iap_world_4":
			menuToLoad = "LevelselectSecrets";
			UnlockNext();
			break;
			
			
			
		}
	}
	
	void OnFocusChanged(bool focus) {
		if(!focus) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
	
	private void OnInit() {	
		if(SA_Singleton<SPFacebook>.instance.IsLoggedIn) {
			IsConnected = true;
		}
	}
	
	void UnlockSneakPeak(){
		DisableSneakPeakButton();
		ThanksLabel.text = Localization.Get("Buy_ShareFeedback");
	}
	
	void SetSneakPeakBackMenu(){
		if(BillingManager.HasSneakPeak4()){
			menuToLoad = "LevelselectSecrets";
		}
		else if(BillingManager.HasSneakPeak3()){
			menuToLoad = "LevelselectDocuments";
		}
		else if(BillingManager.HasSneakPeak2()){
			menuToLoad = "LevelselectPlayground";
		}
		OnBack();
	}
}
