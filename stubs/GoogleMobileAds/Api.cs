// Stand-in for the Google Mobile Ads Unity plugin's Api (3.x): no ad service is reached. A banner
// shows as a line of text on the host's screen while it is loaded and not hidden; a rewarded video
// loads at once and, when shown, plays for one second of simulated time, raising OnAdStarted,
// OnAdRewarded and OnAdClosed in turn.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class AdSize
	{
		private readonly string m_name;

		private AdSize(string name) { m_name = name; }

		public static readonly AdSize SmartBanner = new AdSize("SmartBanner");

		public override string ToString() { return m_name; }
	}

	public class AdFailedToLoadEventArgs : EventArgs
	{
		public string Message { get; set; }
	}

	public class Reward : EventArgs
	{
		public string Type { get; set; }

		public double Amount { get; set; }
	}

	public class CustomNativeEventArgs : EventArgs
	{
	}

	public class BannerView
	{
		private readonly string m_text;
		private GameObject m_banner;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			m_text = "Banner ad (" + adSize + ", " + position + ")";
		}

		public void LoadAd(AdRequest request)
		{
			if (m_banner == null)
			{
				m_banner = new GameObject("AdBanner");
				UnityEngine.Object.DontDestroyOnLoad(m_banner);
				m_banner.AddComponent<Text>().text = m_text;
			}
			m_banner.SetActive(true);
		}

		public void Hide()
		{
			if (m_banner != null) m_banner.SetActive(false);
		}

		public void Destroy()
		{
			if (m_banner != null) UnityEngine.Object.Destroy(m_banner);
			m_banner = null;
		}
	}

	public class RewardBasedVideoAd
	{
		private static RewardBasedVideoAd s_instance;
		private bool m_loaded;

		public static RewardBasedVideoAd Instance { get { return s_instance ?? (s_instance = new RewardBasedVideoAd()); } }

		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<EventArgs> OnAdLeavingApplication;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<Reward> OnAdRewarded;

		public void LoadAd(AdRequest request, string adUnitId) { m_loaded = true; }

		public bool IsLoaded() { return m_loaded; }

		public void Show()
		{
			if (!m_loaded) return;
			m_loaded = false;
			var player = new GameObject("RewardedVideoAd");
			UnityEngine.Object.DontDestroyOnLoad(player);
			player.AddComponent<Player>().StartCoroutine(play(player));
		}

		private IEnumerator play(GameObject player)
		{
			player.AddComponent<Text>().text = "Rewarded video ad playing";
			OnAdStarted?.Invoke(this, EventArgs.Empty);
			yield return new WaitForSecondsRealtime(1f);
			OnAdRewarded?.Invoke(this, new Reward { Type = "reward", Amount = 1 });
			OnAdClosed?.Invoke(this, EventArgs.Empty);
			UnityEngine.Object.Destroy(player);
		}

		private class Player : MonoBehaviour
		{
		}
	}
}
