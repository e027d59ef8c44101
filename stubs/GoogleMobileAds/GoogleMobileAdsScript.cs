// Stand-in for the ad plug-in's script on the game's object: prints what it was asked to do; no ad is served.
using System;
using UnityEngine;

public class GoogleMobileAdsScript : MonoBehaviour {

	public void RequestInterstitial() {
		Console.WriteLine("[ads] interstitial requested");
	}

	public void ShowBanner() {
		Console.WriteLine("[ads] banner shown");
	}

	public void HideBanner() {
		Console.WriteLine("[ads] banner hidden");
	}
}
