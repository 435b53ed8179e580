/*
 * Declares ad enums and the client interfaces that the mobile ads layer implements. An ad loader
 * raises events when loading fails or a custom native template ad loads. A native template client
 * exposes its assets by key name. A mobile ads client handles initialization and the app's volume
 * and mute state.
 */
using System;
using System.Collections.Generic;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Api {
	public enum Gender {
		Unknown = 0,
		Male = 1,
		Female = 2,
	}

	public enum NativeAdType {
		CustomTemplate = 0,
	}
}

namespace GoogleMobileAds.Common {
	public interface IAdLoaderClient {
		event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;
		void LoadAd(AdRequest request);
	}

	public interface ICustomNativeTemplateClient {
		string GetTemplateId();
		byte[] GetImageByteArray(string key);
		List<string> GetAvailableAssetNames();
		string GetText(string key);
		void PerformClick(string assetName);
		void RecordImpression();
	}

	public interface IMobileAdsClient {
		void Initialize(string appId);
		void SetApplicationVolume(float volume);
		void SetApplicationMuted(bool muted);
	}
}
