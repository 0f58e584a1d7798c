using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using admob;

#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.SceneManagement;
#endif

public class SDKSystem : SystemBase, IStoreListener
{
	public enum AdsPlatform
	{
		IOS,
		Android,
	}

	public enum AdsPos
	{
		Top = 2,
		Bottom = 8,
	}

	[System.Serializable]
	public class PayProductData
	{
		public string id;
		public ProductType type;
	}

	[System.Serializable]
	public class AdsConfig
	{
		public AdsPlatform platform;
		public string banner;
		public string inter;
		public string video;
	}

	public bool useRank = true;
	public bool validatePay;
	public PayProductData[] products;
	
	public AdsPos bannerPos = AdsPos.Top;

	IStoreController controller;
	IExtensionProvider extensions;

	public AdsConfig[] adsConfig;

	public override IEnumerator Prepare ()
	{
		if (useRank)
		{
			InitRank();
		}

		InitPay();
		InitAd();

		return base.Prepare();
	}

	public static string UrlApp
	{
		get { return GetUrlApp(); }
	}

	public static string PathShareImage
	{
		get { return Common.P1 + "_share.png"; }
	}

	public static string GetUrlApp()
	{
		string url = string.Empty;
#if UNITY_ANDROID
		url = "http://apps.example/app/detail?id=" + Application.bundleIdentifier;
#elif UNITY_IPHONE
		url = "http://apps.example/app/detail?id=" + Application.bundleIdentifier;
#endif
		return url;
	}

	public static void ShowGame()
	{
		string url = "http://apps.example/app/home/";
        Application.OpenURL(url);
	}

	public static void ShowComment()
	{
		string url = string.Empty;
#if UNITY_ANDROID
		url = "http://apps.example/app/detail?id=" + Application.bundleIdentifier + "&comment=1";
#elif UNITY_IPHONE
		url = "http://apps.example/app/detail?id=" + Application.bundleIdentifier + "&comment=1";
#endif
		Application.OpenURL(url);
	}

	public static void ShowShare(string text, string url = "", string image = "")
	{
		if (url.Length == 0)
		{
			url = UrlApp;
		}

		if (image.Length == 0)
		{
			image = PathShareImage;
            Common.CaptureScreenshot("_share.png");
		}

        UITip.ShowTip("It's not supported yet.");
	}

	public static void InitRank(Action<bool> cb = null)
	{
	}

	public static void ShowRank()
	{
        UITip.ShowTip("It's not supported yet.");
	}

	public static void ReportRank()
	{
		Common.EmitEvent("sdk_rank_report");
	}

	public static void ReportScore(int score, string board, Action<bool> cb = null)
	{
	}

	public void InitPay()
    {
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		foreach (var item in products)
		{
			builder.AddProduct(item.id, item.type);
		}

		UnityPurchasing.Initialize(this, builder);
	}

	public void Buy(int i)
	{
        UITip.ShowTip("It's not supported yet.");
	}

	public void Buy(string id)
	{
		controller.InitiatePurchase(id);
	}

	public void RestoreTransactions()
	{
        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((result) => {
            UITip.ShowTip(result ? 1039 : 1040);
		});
	}

	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		this.controller = controller;
		this.extensions = extensions;
	}

	public void OnInitializeFailed(InitializationFailureReason error)
	{
		UITip.ShowTip(string.Format(Common.String(1037), error.ToString()));
	}

	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
	{
		bool result = true;
		if (validatePay)
		{
			result = ValidateReceipt(e.purchasedProduct.receipt);
		}

		if (result)
		{
			Common.EmitEvent("sdk_pay", e.purchasedProduct.definition.id);
		}

		return PurchaseProcessingResult.Complete;
	}

	public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
	{
		UITip.ShowTip(string.Format(Common.String(1038), p.ToString()));
	}

	bool ValidateReceipt(string receipt)
	{
		bool result = true;
		var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try {
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var r = validator.Validate(receipt);
			// For informational purposes, we list the receipt(s)
			Debug.Log("Receipt is valid. Contents:");
			foreach (IPurchaseReceipt productReceipt in r) {
				Debug.Log(productReceipt.productID);
				Debug.Log(productReceipt.purchaseDate);
				Debug.Log(productReceipt.transactionID);
			}
		} catch (IAPSecurityException) {
			Debug.Log("Invalid receipt, not unlocking content");
			result = false;
		}

		return result;
	}

	static bool noads = false;
	public static bool NoAds 
	{ 
		get { return noads; } 
		set { SetNoAds(value); } 
	}

	static void SetNoAds(bool taken)
	{
		if (taken)
		{
			ShowAd(0, false);

			Record.Set("noads", taken ? 1 : 0);
		}

		noads = taken;
	}

	AdsConfig GetAdsConfig()
	{
		int platform = (int)AdsPlatform.Android;
		if (platform >= 0 && platform < adsConfig.Length)
		{
			return adsConfig[platform];
		}
		
		return null;
	}
	
	void InitAd()
	{
		int ni = Record.Get("noads", 0);
		noads = ni == 1;
		
		AdsConfig config = GetAdsConfig();
		if (config != null)
		{
			var admob = Admob.Instance();

	        admob.initAdmob(config.banner, config.inter);
			
			ShowAd(AdsType.Inter, false);
			ShowAd(AdsType.Video, false);

			admob.bannerEventHandler += OnAdsEventBanner;
			admob.interstitialEventHandler += OnAdsEventInter;
			admob.rewardedVideoEventHandler += OnAdsEventVideo;
		}
	}

	void OnAdsEventBanner(string eventName, string msg)
	{
		OnAdsEvent(AdsType.Banner, eventName, msg);
	}
	
	void OnAdsEventInter(string eventName, string msg)
	{
		OnAdsEvent(AdsType.Inter, eventName, msg);
		if (eventName == AdmobEvent.onAdClosed)
		{
			ShowAd(AdsType.Inter, false);
		}
	}
	
	void OnAdsEventVideo(string eventName, string msg)
	{
		OnAdsEvent(AdsType.Video, eventName, msg);
		if (eventName == AdmobEvent.onAdClosed)
		{
			ShowAd(AdsType.Video, false);
			Common.EmitEvent("ads_closed_video", msg);
		}
	}


	void OnAdsEvent(AdsType type, string eventName, string msg)
	{
		if (eventName == AdmobEvent.onAdLeftApplication)
		{
			Log("ads clicked:{0}", type);

			Common.EmitEvent("ads_clicked", type);
		}
		else if (eventName == AdmobEvent.onRewarded)
		{
			Log("ads rewarded: {0}", msg);

			Common.EmitEvent("ads_rewarded");
		}
	}

	public static void ShowAd(AdsType type, bool show = true)
	{
		ShowAd((int)type, show);
	}

	public static void ShowAd(int type, bool show = true)
	{
		if (noads&& type != (int)AdsType.Video)
		{
			return;
		}

		Admob admob = Admob.Instance();
		SDKSystem sdk = App.SDK;
		BaseScript.SLogWarn("ShowAd: {0}, {1}", type, show);

		switch (type) {
		case (int)AdsType.Banner:
			if (show)
			{
				admob.showBannerRelative(AdSize.Banner, (int)sdk.bannerPos, 0, "defaultBanner");
			}
			else
			{
				admob.removeBanner("defaultBanner");
			}
			break;
		case (int)AdsType.Inter:
			if (show)
			{
				if (admob.isInterstitialReady())
				{
					admob.showInterstitial();
				}
				else
				{
					admob.loadInterstitial();
				}
            } else {
                admob.loadInterstitial();
            }
			break;
		case (int)AdsType.Video:
			AdsConfig config = sdk.GetAdsConfig();
			if (config != null) {
				if (show)
				{
					if (admob.isRewardedVideoReady())
					{
						admob.showRewardedVideo();
					}
					else
					{
						admob.loadRewardedVideo(config.video);
					}
	            }
	            else
	            {
					admob.loadRewardedVideo(config.video);
	            }
            }
			break;
		}
	}

	public static bool IsVideoReady()
	{
		Admob admob = Admob.Instance();
		return admob.isRewardedVideoReady();
	}
}
