using UnityEngine;

public class BillingManager : MonoBehaviour {

	#if UNITY_ANDROID

	  
	public const string IAP_COMPLETE = "iap_complete_secret_of_the_wind";
	public const string IAP_WORLD_2 = "iap_world_2";
	public const string IAP_WORLD_3 = "iap_world_3";
	public const string IAP_WORLD_4 = "iap_world_4";

	public static bool simulatedIAP_Complete = false;

	public static bool simulatedIAP_World_2 = false;
	public static bool simulatedIAP_World_3 = false;
	public static bool simulatedIAP_World_4 = false;

	public static bool simulatedShare2 = false;
	public static bool simulatedShare3 = false;
	public static bool simulatedShare4 = false;

	private static bool isInitialized = false;

	public static void Init() {
	
		if(isInitialized) return;

		AndroidInAppPurchaseManager.Instance.AddProduct(IAP_COMPLETE);

		AndroidInAppPurchaseManager.Instance.AddProduct(IAP_WORLD_2);
		AndroidInAppPurchaseManager.Instance.AddProduct(IAP_WORLD_3);
		AndroidInAppPurchaseManager.Instance.AddProduct(IAP_WORLD_4);

		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
		AndroidInAppPurchaseManager.instance.LoadStore();
		AndroidInAppPurchaseManager.instance.RetrieveProducDetails();
	
	}

	public static bool HasSneakPeak2() {
		if(simulatedShare2 || PlayerPrefs.HasKey("SneakPeak2")) return true;
		else return false;
	}

	public static bool HasSneakPeak3() {
		if(simulatedShare3 || PlayerPrefs.HasKey("SneakPeak3")) return true;
		else return false;
	}

	public static bool HasSneakPeak4() {
		if(simulatedShare4 || PlayerPrefs.HasKey("SneakPeak4")) return true;
		else return false;
	}

	public static void UnlockSneakPeak() {

		if(!IsPurchased(IAP_WORLD_2) ) {
			PlayerPrefs.SetInt("SneakPeak2",1);

		} else if(!IsPurchased(IAP_WORLD_3) ) {
			PlayerPrefs.SetInt("SneakPeak3",1);

		} else if(!IsPurchased(IAP_WORLD_4) ) {
			PlayerPrefs.SetInt("SneakPeak4",1);

		}

		PlayerPrefs.Save();
		GoogleCloud.SavePlayerPrefsToGoogleCloud();
	}

	public static void Purchase(string product) {

		AndroidInAppPurchaseManager.instance.Purchase(product);

	}

	public static bool IsPurchased(string product) {
		
		if(PlayerPrefs.HasKey(product)) return true;
		
		if(AndroidInAppPurchaseManager.instance.Inventory.IsProductPurchased(product)) {
			if(!PlayerPrefs.HasKey(product)) {
				PlayerPrefs.SetInt(product,1);
				PlayerPrefs.Save();
				GoogleCloud.SavePlayerPrefsToGoogleCloud();
			}
		
			return true;
		}



		if(product == IAP_COMPLETE) {
			if(simulatedIAP_Complete) return true;
		}

		if(product == IAP_WORLD_2) {
			if(simulatedIAP_World_2) return true;
		}

		if(product == IAP_WORLD_3) {
			if(simulatedIAP_World_3) return true;
		}

		if(product == IAP_WORLD_4) {
			if(simulatedIAP_World_4) return true;
		}

		return false;

	}

	public static string GetLocalizedPrice(string product) {
		return AndroidInAppPurchaseManager.instance.Inventory.GetProductDetails(product).LocalizedPrice;
	}

	private static void OnBillingConnected(BillingResult result) {

		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnBillingConnected;

		if(result.isSuccess) {
			AndroidInAppPurchaseManager.instance.RetrieveProducDetails();
			AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
		}
	}

	private static void OnRetriveProductsFinised(BillingResult result) {

		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetriveProductsFinised;
		if(result.isSuccess) {
			isInitialized = true;
		}
	}
	
#endif
}
