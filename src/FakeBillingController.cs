/*
 * Draws an on-screen debug panel whose buttons drive the BillingUtil on the GameManager object.
 * The buttons set up billing, request product info, buy kTokensPack1, confirm that purchase
 * locally, or resend it to the server. The controller becomes BillingUtil's listener only when the
 * buy button is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using Velrolia.CodyCross.Util.Billing;

using Velrolia.CodyCross.Controller;

public class FakeBillingController : SceneController<FakeBillingController.FakeBillingSceneData>, IBillingListener {
	public Text textthing;

    private void OnGUI()
    {
        // OnGUI runs on every GUI event, so the layout is recomputed each time. On a 1080x1920
        // screen, w = 540 and h = 810, so the 530-wide, 300-tall box starts at x = 270, centred.
        var w = Screen.width / 2;
        var h = Screen.height / 2 - 150;
        GUI.Box(new Rect(w / 2, h, w - 10, 300), "Debug");
        if (GUI.Button(new Rect(w / 2 + 10, h + 50, w - 20, 40), "Init"))
        {
            // Adds BillingUtil only when the GameManager object lacks it, so pressing Init twice
            // does not reinitialize.
            BillingUtil.PrepareBilling(GameManager.Instance.gameObject);
        }
        if (GUI.Button(new Rect(w / 2 + 5, h + 100, w - 20, 40), "Get Products"))
        {
            GameManager.Instance.GetComponent<BillingUtil>().PrintProductInfo();
        }
        if (GUI.Button(new Rect(w / 2 + 10, h + 140, w - 20, 40), "Buy Pack 1"))
        {
            // Until billing has initialized, this restarts billing and buys nothing. Press it
            // again after initialization finishes.
            GameManager.Instance.GetComponent<BillingUtil>().BuyProductID(BillingUtil.kTokensPack1, this);
        }
        if (GUI.Button(new Rect(w / 2 + 10, h + 200, w - 20, 40), "Force Consume Pack 1"))
        {
            // Confirms the pending purchase in the store without asking the server.
            GameManager.Instance.GetComponent<BillingUtil>().ForceLocalConsumeProd(BillingUtil.kTokensPack1);
        }

        if (GUI.Button(new Rect(w / 2 + 10, h + 240, w - 20, 40), "Retry Consume Pack 1 with our server"))
        {
            // Sends the purchase to the server again. On success, BillingUtil confirms it.
            GameManager.Instance.GetComponent<BillingUtil>().TellServerAboutPurchase(BillingUtil.kTokensPack1);
        }
    }

    public class FakeBillingSceneData : GameManager.SceneData {
		string id;

		public FakeBillingSceneData(string id) : base("Billing") {
			this.id = id;
		}
		public FakeBillingSceneData() : base("Billing") { }
	}

	public override void Init(FakeBillingSceneData data) {

	}

	public override void InitResult(GameManager.SceneData result) {
		
	}

	public void OnPurchaseVerified(Product product, bool comprouAlgo) {
	}

	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason) {
	}

	public void OnBillingInitialized() {
	}

	public void OnBillingInitializedError(InitializationFailureReason error) {
	}
}
