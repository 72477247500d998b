/*
 * Handles purchase results. On Android, Billing starts a purchase through CmBillingAndroid and
 * names this object and OnBillingResult as the callback; elsewhere it calls OnBillingResult
 * directly with a success status. OnBillingResult acts only on status 1. There it writes unlock
 * flags or level values to PlayerPrefs, or marks a car as bought, depending on the product index.
 * The lazily created Instance survives scene loads, so the callback always has a receiver.
 */
using UnityEngine; 
using System; 
using System.Collections; 
 
public class CmBillingResult : MonoBehaviour { 
	private int waitTime = 150;
	
	private string idx_openAll = "001";
	private string idx_0 = "002";
	private string idx_1 = "003";
	private string idx_2 = "004";
	private string idx_3 = "005";
	private string idx_6 = "006";
	private string idx_7 = "007";
	private string idx_8 = "008";
	private string idx_9 = "009";

	private float startTime; 
	private bool beginUnlock; 
	
	private static CmBillingResult instance; 
	
	public static CmBillingResult Instance { 
		get{ 
			if (instance == null) { 
					instance = new GameObject ("CmBillingResult").AddComponent<CmBillingResult> (); 
			} 
			return instance; 
		} 
	} 
 
	public void OnApplicationQuit() { 
		instance = null; 
	} 
	
	public void init () { 
	} 
	
	void Awake () { 
		DontDestroyOnLoad (this); 
	} 
	void Start () { 
		Debug.Log ("Start time ==============================> " + System.DateTime.Now.ToLongTimeString() + "\n");
		startTime = Time.realtimeSinceStartup;
		beginUnlock = true;
	}

	IEnumerator StartBilling()
	{
		Debug.Log ("StartBilling ==============================> " + System.DateTime.Now.ToLongTimeString() + "\n");
		yield return new WaitForSeconds(waitTime);  
		Debug.Log ("StartBilling time ==============================> " + System.DateTime.Now.ToLongTimeString() + "\n");
	}
	
	void Reset () { 
		
	} 
	
	void Update () { 
	} 
	
	void OnDisable () { 
	} 
	
	void OnDestroy () { 
	} 
	
	//返回计费以后返回的结果. 
	private void OnBillingResult(string result) { 
		Debug.Log ("==================="); 
		Debug.Log ("BillingResult=" + result); 
		// The result has the form index|status: "003|1" splits into "003" and "1" and marks Car2
		// as bought. A result without '|' has no vs[1], so the next line throws
		// IndexOutOfRangeException.
		string[] vs = result.Split ('|'); 
		if (vs [1].Equals ("0")) {
		} else if (vs [1].Equals ("2")) {
		} else if (vs [1].Equals ("3")) {
		} else if (vs [1].Equals ("1")) {        		

			int cari = 1;
			if(idx_openAll == vs [0] || vs[0]=="017"){
				PlayerPrefs.SetInt("IsUnloackAll", 1);
			}else{
				// Level products set their PlayerPrefs value, flag a track refresh and return
				// early, so they skip the car purchase code below.
				if(vs [0] == idx_6){
					PlayerPrefs.SetInt("Level3", 30*60);
					Menu.setNeedRefreshTracks();
					return;
				}
				if(vs [0] == idx_7){
					PlayerPrefs.SetInt("Level4", 60*60);
					Menu.setNeedRefreshTracks();
					return;
				}
				if(vs [0] == idx_8){
					PlayerPrefs.SetInt("Level5", 2900);
					Menu.setNeedRefreshTracks();
					return;
				}
				if(vs [0] == idx_9){
					JCar.menu.Confirm(JCar.menu.shop_last_item_title,false);
					return;
				}
				
				if(idx_0 == vs [0] || vs[0]=="013"){
					cari = 1;
				}else if(vs [0] == idx_1 || vs[0]=="015"){
					cari = 2;
				}else if(vs [0] == idx_2 || vs[0]=="016"){
					cari = 3;
				}else if(vs [0] == idx_3){
					// Buying car 4 also starts purchase 018, but only when IsUnloackAll and Level3
					// to Level5 all read 0.
					cari = 4;
					if(PlayerPrefs.GetInt("IsUnloackAll") == 0 && PlayerPrefs.GetInt("Level3") == 0 && PlayerPrefs.GetInt("Level4") == 0 && PlayerPrefs.GetInt("Level5") == 0){
						Billing("018");
					}	
				}
				// Stores the purchase as Car<n>.Bought = 1 and sets needUpgradeShop so the menu's
				// shop is flagged for update.
				PlayerPrefs.SetInt("Car"+cari+".Bought",1);
				JCar.menu.needUpgradeShop = true;
			}
		} 
	} 
	
	// 发起计费 
	public static void Billing(string index){ 
		if (Application.platform == RuntimePlatform.Android) { 
			Debug.Log("bbbb");
			Instance.init (); 
			Debug.Log("realbbbb");
			CmBillingAndroid.Instance.DoBilling(true, true, index, "CmBillingResult", "OnBillingResult");
			
		} else { 
			// Outside Android the purchase counts as successful at once, because a status-1 result
			// string is built here.
			Instance.init ();
			// unity editor
			instance.OnBillingResult(index+"|"+"1");
		} 
	} 

} 
