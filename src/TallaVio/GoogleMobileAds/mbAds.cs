/*
 * Drives a rewarded video ad and a banner through Google Mobile Ads. Awake starts loading a video.
 * The ad's event handlers only change m_movieState or m_rewarded under a lock, and Update acts on
 * that state once per frame. Update shows a loaded video when a show was asked for, and reloads
 * after failures at timed intervals up to a limit. When a video finishes, it calls backCallback,
 * then rewardCallback if a reward was earned, and loads the next video. If a tag is set, Update
 * also finds a Button with that tag and enables it only while a video is ready.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;


namespace TallaVio.GoogleMobileAds
{
	public class mbAds : MonoBehaviour
	{
		[SerializeField] private string m_movieUnitIdForAndroid = "ca-app-pub-3940256099942544/5224354917";
		[SerializeField] private string m_movieUnitIdForIOS = "ca-app-pub-3940256099942544/1712485313";
		[SerializeField] private string m_bannerUnitIdForAndroid = "ca-app-pub-3940256099942544/6300978111";
		[SerializeField] private string m_bannerUnitIdForIOS = "ca-app-pub-3940256099942544/2934735716";
		[SerializeField] private string[] m_testDeviceID = { "TEST_DEVICE_ID_1" , "TEST_DEVICE_ID_2" };
		[SerializeField] private string m_buttonGameObjectTag = string.Empty;
		/// <summary>
		/// Limit on reloads after load failures, and the wait in unscaled seconds before each
		/// reload.
		/// </summary>
		[SerializeField] private int m_retryCount = 20;
		[SerializeField] private float m_retryInterval = 5.0f;
		public System.Action backCallback = () => {};
		/// <summary>
		/// While this is null, isLoadedMovie reports false, so Update never shows a video and the
		/// button stays disabled.
		/// </summary>
		public System.Action rewardCallback = null;
		public System.Func<bool> buttonEnabledCallback = () => { return true; };

		private BannerView m_bannerView = null;
		private RewardBasedVideoAd m_videoAd = null;
		private bool m_movieShow = false;
		private int m_retry = 0;
		private float m_retryF = 0.0f;
		private Button m_button = null;

		/// <summary>
		/// The tagged button is searched for only on frames whose number divides by this, e.g. 5,
		/// 10, 15.
		/// </summary>
		private const int GameObjectFindInterval = 5;

		private enum eMovieState
		{
			None,
			Standby,
			Start,
			Failed,
			Retry,
			Finished,
		}
		private eMovieState m_movieState = eMovieState.None;

		private bool m_rewarded = false;

		private object m_lockObject = new object();

		private EventHandler<AdFailedToLoadEventArgs> m_onAdFailedToLoad = null;
		private EventHandler<EventArgs> m_onAdStarted = null;
		private EventHandler<EventArgs> m_onAdLeavingApplication = null;
		private EventHandler<EventArgs> m_onAdClosed = null;
		private EventHandler<Reward> m_onAdRewarded = null;

		//------------------------------------------------------------------------------

		private void Awake()
		{
			requestMovie();
		}

		private void OnDestroy()
		{
			// The shared video ad outlives this component, so the handlers it holds are removed.
			RewardBasedVideoAd videoAd = RewardBasedVideoAd.Instance;
			videoAd.OnAdFailedToLoad -= m_onAdFailedToLoad;
			videoAd.OnAdStarted -= m_onAdStarted;
			videoAd.OnAdLeavingApplication -= m_onAdLeavingApplication;
			videoAd.OnAdClosed -= m_onAdClosed;
			videoAd.OnAdRewarded -= m_onAdRewarded;
		}


		private void Update()
		{
			if( string.IsNullOrEmpty( m_buttonGameObjectTag ) == false ) {
				if( m_button == null ) {
					if( Time.frameCount % GameObjectFindInterval == 0 ) {
						GameObject obj = GameObject.FindGameObjectWithTag( m_buttonGameObjectTag );
						if( obj != null ) {
							m_button = obj.GetComponent<Button>();
						}
					}
				}
				else {
					// Enabled only while a video is loaded, still in Standby, rewardCallback is
					// set and buttonEnabledCallback agrees.
					m_button.interactable = ( isLoadedMovie() && buttonEnabledCallback() );
				}
			}

			// The ad event handlers write this state too, hence the lock.
			lock( m_lockObject ) {
				switch( m_movieState ) {
					case eMovieState.Standby:
					{
						// m_movieShow comes from a playMovie call made before the video was ready;
						// the show happens here once it is.
						if( m_movieShow && isLoadedMovie() ) {
							m_movieState = eMovieState.Start;
							playMovie();
						}
					}
					break;
					case eMovieState.Start:
					{
						m_retryF = 0.0f;
						m_retry = 0;
					}
					break;
					case eMovieState.Failed:
					{
						// Once m_retry reaches m_retryCount, the state stays Failed and nothing
						// reloads until requestMovie is called. With the default of 20, that
						// allows 20 reloads.
						closeMovie();
						m_retryF = 0.0f;
						if( m_retry < m_retryCount ) {
							m_movieState = eMovieState.Retry;
						}
					}
					break;
					case eMovieState.Retry:
					{
						// After m_retryInterval seconds, requestMovie moves the state to Standby,
						// so this branch runs once per retry.
						m_retryF += Time.unscaledDeltaTime;
						if( m_retryF >= m_retryInterval ) {
							requestMovie();
							m_retry++;
						}
					}
					break;
					case eMovieState.Finished:
					{
						// Drops the old reference before requestMovie takes the shared ad again.
						// The reward flag is cleared so the next video starts unrewarded.
						closeMovie();
						backCallback();
						if( m_rewarded ) {
							rewardCallback();
						}
						m_rewarded = false;
						requestMovie();
					}
					break;
					case eMovieState.None:
					default:
					{
						m_movieState = eMovieState.None;
					}
					break;
				}
			}
		}

		//------------------------------------------------------------------------------

		private AdRequest.Builder addTestDeviceID( AdRequest.Builder builder )
		{
			return builder;
		}

		private AdRequest makeRequest()
		{
			return addTestDeviceID( new AdRequest.Builder() ).Build();
		}

		/// <summary>
		/// Guards the one-time subscription of handlers for this component.
		/// </summary>
		private bool first = false;

		public void requestMovie()
		{
			m_movieState = eMovieState.None;
			string unitId = m_movieUnitIdForAndroid;	// buttunがないウィンドウもあるのでここではプラットフォーム別で分けない。

			// Get singleton reward based video ad reference.
			m_videoAd = RewardBasedVideoAd.Instance;
			RewardBasedVideoAd videoAd = m_videoAd;
			// The video ad is a shared singleton, so handlers are attached only once per component
			// to avoid duplicate events, and are taken off again in OnDestroy.
			if( first == false ) {
				first = true;
				// Only a failure that arrives while waiting in Standby counts. A failure after the
				// video has started is ignored.
				videoAd.OnAdFailedToLoad += m_onAdFailedToLoad = (object o, AdFailedToLoadEventArgs ea) => {
					lock( m_lockObject ) {
						if( m_movieState == eMovieState.Standby ) {
							m_movieState = eMovieState.Failed;
						}
					}
				};
				videoAd.OnAdStarted += m_onAdStarted = (object o, EventArgs ea) => {
					lock( m_lockObject ) {
						if( m_movieState == eMovieState.Standby ) {
							m_movieState = eMovieState.Start;
						}
					}
				};
				// Leaving the application ends the video the same way closing it does.
				videoAd.OnAdLeavingApplication += m_onAdLeavingApplication = (object o, EventArgs ea) => {
					lock( m_lockObject ) {
						m_movieState = eMovieState.Finished;
					}
				};
				videoAd.OnAdClosed += m_onAdClosed = (object o, EventArgs ea) => {
					lock( m_lockObject ) {
						m_movieState = eMovieState.Finished;
					}
				};
				// Only flags the reward; Update's Finished branch delivers it.
				videoAd.OnAdRewarded += m_onAdRewarded = (object o, Reward r) => {
					lock( m_lockObject ) {
						m_rewarded = true;
					}
				};
			}


			// Set before LoadAd, so a failure reported during the load reaches the handler, which
			// only acts in Standby.
			m_movieState = eMovieState.Standby;
			// Load the reward based video ad with our request.
			m_videoAd.LoadAd(makeRequest(), unitId);
		}

		public void playMovie()
		{
			if( m_videoAd != null ) {
				m_rewarded = false;
				// A loaded video leaves Standby before showing, so Update does not show it again; one
				// not loaded yet stays in Standby for Update to show once it is.
				if( isLoadedMovie() ) {
					m_movieState = eMovieState.Start;
				}
				// m_movieShow makes Update call this again once the video loads, if it was not
				// loaded yet.
				m_videoAd.Show();
				m_movieShow = true;
			}
		}

		public bool isLoadedMovie()
		{
			return( m_videoAd != null && m_videoAd.IsLoaded() && m_movieState == eMovieState.Standby && ( rewardCallback != null ) );
		}

		/// <summary>
		/// With no reference, isLoadedMovie is false until the next requestMovie. Clearing
		/// m_movieShow stops a later load from showing by itself.
		/// </summary>
		private void closeMovie()
		{
			m_movieShow = false;
			m_videoAd = null;
		}

		/// <summary>
		/// Any existing banner is hidden and destroyed first, so only one exists at a time.
		/// </summary>
		public void showBanner( AdSize size, AdPosition position )
		{
			string unitId = m_bannerUnitIdForAndroid;
			hideBanner();

			m_bannerView = new BannerView( unitId, size, position );
			m_bannerView.LoadAd( makeRequest() );
		}

		public void hideBanner()
		{
			if( m_bannerView != null ) {
				m_bannerView.Hide();
				m_bannerView.Destroy();
				m_bannerView = null;
			}
		}

		/// <summary>
		/// True from showBanner until hideBanner, whether or not the banner has loaded.
		/// </summary>
		public bool isShowBanner()
		{
			return ( m_bannerView != null );
		}
	}
}
