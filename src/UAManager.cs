using UnityEngine;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using Soomla.Traceback;

/// <summary>
/// Singleton that reports app opens, verified purchases and death milestones to Tenjin and starts
/// Soomla Traceback crash reporting.
/// </summary>
public class UAManager : MonoBehaviour {

	public static UAManager instance;
	private const string gpgPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	public void Awake () {


		if (!instance) { instance = this; }
		else { Destroy (this); }

		BaseTenjin tenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
		tenjin.Connect();

		string soomlaID = "YOUR_SOOMLA_APP_KEY";
		SoomlaTraceback.InitializeWithAutoUserId(soomlaID);
		
	}

	//-----------Purchase revenue tracking  https://support.tenjin.io/hc/en-us/articles/202324039-Sending-IAP-Info-With-Tenjin-Code-
	public static void ValidateRecipt( PurchaseEventArgs args)
	{
		decimal price = args.purchasedProduct.metadata.localizedPrice; //Price of purchase
		string currency = args.purchasedProduct.metadata.isoCurrencyCode; //Short currancy code
		string productId = args.purchasedProduct.definition.id; //name of product ie: char_cat

		//Parse out receipt and signiture from returned purchase data
		Dictionary<string, object> purchase = MiniJson.JsonDecode( args.purchasedProduct.receipt ) as Dictionary<string, object>;
		// A receipt that does not decode to a JSON object is only logged, and nothing is sent or
		// stored.
		if( purchase != null )
		{
			//Parse out the raw receipt and signiture
			string _Store = (string)purchase["Store"];
			string _Payload = (string)purchase["Payload"];

			double numPrice = (double)price;

			Dictionary<string, object> receiptWrapper2 = MiniJson.JsonDecode((string)_Payload) as Dictionary<string, object>;

			// A payload that is not a JSON object (an App Store receipt) is sent as the receipt itself.
			string receiptJson = receiptWrapper2 != null ? (string)receiptWrapper2["json"] : _Payload;
			string receiptSignature = receiptWrapper2 != null ? (string)receiptWrapper2["signature"] : null;

			// The raw payload is the PlayerPrefs key, so each receipt is sent once. A repeat call
			// with the same payload only sets the flag again.
			if (PlayerPrefs.GetInt(_Payload) != 1) {
				//Track verified transactions http://help.tenjin.io/hc/en-us/articles/202324039-5-Track-Purchases-Revenue-and-Ads-on-Mobile-
				BaseTenjin tenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");

				tenjin.Transaction(productId, currency, 1, numPrice, null, receiptJson, receiptSignature);
				instance.CheckForRepeatPurchase();
			}
			PlayerPrefs.SetInt(_Payload, 1);
			PlayerPrefs.Save();

		}
		else Debug.LogError ("Could not validate purchase, '" + args.purchasedProduct.receipt + "' gave null JSON");
	}
	//-----------

	//----------Send repeat_purchase event once when the user makes a second purchrase
	private void CheckForRepeatPurchase()
	{
		int purchaseCount = PlayerPrefs.GetInt("af_repeatPurchase");
		// The count stops at 3. For example, stored 1 becomes 2 and sends the event, stored 2
		// becomes 3 with no event, and stored 3 returns here.
		if (purchaseCount > 2)
		{
			return;
		}

		purchaseCount++; //Advance purchase count for post loyal uers

		PlayerPrefs.SetInt("af_repeatPurchase", purchaseCount);
		if(purchaseCount == 2)
		{

			BaseTenjin tenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");

			tenjin.SendEvent("repeat_purchase");
		}
	}
	//---

	//--- Send death milestone events on the 1st and 50th death
	public static void DeathMilstones ()
	{
		int deaths = PlayerPrefs.GetInt("af_dies");

		// The counter stops at 51. Stored 49 becomes 50 and sends the event, stored 50 becomes 51
		// with no event, and after that every call returns here.
		if(deaths > 50) return;
		deaths++;
		PlayerPrefs.SetInt("af_dies", deaths);


		switch(deaths)
		{
		case 1: DieEvent(deaths); break;
		case 50: DieEvent(deaths); break;
		}
	}
	private static void DieEvent (int deaths)
	{
		BaseTenjin tenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
		tenjin.SendEvent( "milstone_deaths", deaths.ToString());


	}
	//---------------------

	//--- Tenjin Analytics event after open app https://help.tenjin.io/hc/en-us/articles/202509079-Connecting-with-Tenjin-Code
	void OnApplicationPause (bool pauseStatus) {
		// Connect again on resume, so each return to the app counts as an open.
		if(!pauseStatus) {
			BaseTenjin tenjin = Tenjin.getInstance("YOUR_TENJIN_API_KEY");
			tenjin.Connect();
		}
	}

}
