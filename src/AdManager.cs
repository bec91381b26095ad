/*
 * Wraps the Heyzap SDK for interstitial and rewarded video ads behind static methods that reach
 * the scene component through the static inst. Start records the first instance, starts the SDK
 * once per process, pre-fetches both ad types and stamps lastAdShownTime. RoundInterstitials gates
 * interstitials by the NoAds preference and a minimum interval, then calls ShowInterstitialAd.
 * Each show call installs a fresh display listener that relays results to the caller's callbacks,
 * mutes audio while an ad plays and schedules refetches. When none of the listed networks is
 * initialized, the refetch waits 60 seconds through FetchAdAfter.
 */
using System.Collections;
using Heyzap;
using UnityEngine;
using System;

public class AdManager : MonoBehaviour
{

	static AdManager inst;

	[SerializeField] float timeBetweenInterstitials = 90f;
    
    DateTime lastAdShownTime;

	/// <summary>
	/// Static, so it survives scene reloads and HeyzapAds.Start runs only for the first AdManager
	/// to start.
	/// </summary>
	static bool hasInit = false;

	static HeyzapAds.NetworkCallbackListener networkCallbackListener;

	void Start ()
	{
		if (!inst) inst = this;

		HeyzapAds.SetNetworkCallbackListener ((network, callback) => {
		});


		if (!hasInit)
		{
			Debug.Log ("CALLING HEYZAP'S START!");
			HeyzapAds.Start ("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
		}

		if (!HZInterstitialAd.IsAvailable())
			HZInterstitialAd.Fetch ();

		if (!HZIncentivizedAd.IsAvailable ()) {
			HZIncentivizedAd.Fetch ();
		}

		hasInit = true;
        // Starting the clock here means the first round-end interstitial waits a full interval
        // after this component starts.
        lastAdShownTime = DateTime.Now;

        if (Debug.isDebugBuild)
            InputHandler.OnTouchNDown(5, ShowHeyzap);
	}

    /// <summary>
    /// Needs inst, so Start must have run. With the default 90 s, a round ending 60 s after the
    /// last ad continues at once, while one at 100 s tries an ad. The clock is reset only when the
    /// ad reports being shown, so a failed show leaves the next round eligible.
    /// </summary>
    public static void RoundInterstitials ( Action OnComplete )
    {
        // if we have no-ads just go on
        if (PlayerPrefs.GetInt("NoAds") == 1)
            OnComplete.Invoke();
        // if enough time has passed between interstitials?
        else if ((DateTime.Now - inst.lastAdShownTime).TotalSeconds > inst.timeBetweenInterstitials)
        {
            ShowInterstitialAd(() => { inst.lastAdShownTime = DateTime.Now; OnComplete.Invoke(); }, OnComplete);
        }
        else  // not enough time passed so just go on
        {
            OnComplete.Invoke();
        }
    }

	public static void ShowVideoAd ( Action successCallback, Action failedToShowAdCallback = null, Action userCancelledAdCallBack = null )
	{
		Debug.Log ( "Show video ad" );

		// Set on each call, replacing any earlier listener, so only the latest caller's callbacks
		// receive results; after a completed or skipped video the next one is fetched straight
		// away.
		HZIncentivizedAd.AdDisplayListener listener = delegate (string state, string tag) {
			Debug.Log("Ad state: " + state);	
			if ( state.Equals ("incentivized_result_complete") ) {
				successCallback.Invoke();
				HZIncentivizedAd.Fetch();
			}
			if ( state.Equals ("incentivized_result_incomplete") ) {                
                userCancelledAdCallBack?.Invoke();
                HZIncentivizedAd.Fetch();
            }
			if ( state.Equals ("fetch_failed") ) {
				failedToShowAdCallback?.Invoke();
				if (HZInitialized ()) {
					HZIncentivizedAd.Fetch ();
				} else {
					// adType 1 selects the incentivized ad in FetchAdAfter.
					inst.StartCoroutine (FetchAdAfter (60, 1));
				}
			}

			if ( state.Equals ("audio_starting") ) {
				AudioController.MuteSound(true);
			}
			if ( state.Equals ("audio_finished") ) {
				AudioController.MuteSound(false);
			}
		};

		HZIncentivizedAd.SetDisplayListener (listener);

		if ( HZIncentivizedAd.IsAvailable() )
			HZIncentivizedAd.Show(); 
		else
			failedToShowAdCallback?.Invoke();
		// This request is answered: a later fetch failure only fetches again.
		failedToShowAdCallback = null;
    }

	public static void ShowInterstitialAd ( Action AdShownCallback = null, Action AdFailCallback = null )
	{
        // Debug builds and NoAds both report the ad as shown without contacting the SDK.
        if ( Debug.isDebugBuild)
        {
            AdShownCallback?.Invoke();
            return;
        }
		if (PlayerPrefs.GetInt ("NoAds") == 1) {
			AdShownCallback?.Invoke ();
			return;
		}

		HZInterstitialAd.AdDisplayListener listener = delegate(string state, string tag) {
			if ( state.Equals ("fetch_failed") ) {
				AdFailCallback?.Invoke ();
				inst.StartCoroutine (FetchAdAfter (60, 0));
			}

			if ( state.Equals ("audio_starting") ) {
				AudioController.MuteSound(true);
			}
			if ( state.Equals ("audio_finished") ) {
				AudioController.MuteSound(false);
				if (HZInitialized ()) {
					HZInterstitialAd.Fetch ();
				} else {
					inst.StartCoroutine (FetchAdAfter (60, 0));
				}
			}
			if (state.Equals ("dismiss")) {
				if (AdShownCallback != null) {
					AdShownCallback ();
				}
			}
			if (state.Equals ("banner-dismiss")) {
				if (AdShownCallback != null) {
					AdShownCallback ();
				}
			}
			if (state.Equals ("hide")) {
				if (AdShownCallback != null) {
					AdShownCallback ();
				}
			}
		};

		// With HasFPP set to 1 no listener is installed and the caller continues as if an ad was
		// shown.
		if (PlayerPrefs.GetInt ("HasFPP") != 1) {

			HZInterstitialAd.SetDisplayListener (listener);

			if (HZInterstitialAd.IsAvailable ())
				HZInterstitialAd.Show ();
			else
				AdFailCallback?.Invoke ();
			// This request is answered: a later fetch failure only fetches again.
			AdFailCallback = null;
		} else {
			AdShownCallback?.Invoke ();
		}
	}

	public static bool IncentivizedAdAvailable ()
	{
        return HZIncentivizedAd.IsAvailable();
	}

	public static bool InterstitialAdAvailable ()
	{
		return HZInterstitialAd.IsAvailable ();
	}

	public static bool HZInitialized()
	{
		if (HeyzapAds.IsNetworkInitialized ("admob")) {
			return true;
		} else if (HeyzapAds.IsNetworkInitialized ("adcolony")) {
			return true;
		} else if (HeyzapAds.IsNetworkInitialized ("vungle")) {
			return true;
		} else if (HeyzapAds.IsNetworkInitialized ("unityads")) {
			return true;
		} else {
			return false;
		}
	}

	public void ShowHeyzap()
	{
		HeyzapAds.ShowMediationTestSuite();
	}

	static IEnumerator FetchAdAfter(float seconds, int adType)
	{
		yield return new WaitForSeconds(seconds);
		if (adType == 0)
		{
			HZInterstitialAd.Fetch();
		}
		if (adType == 1)
		{
			HZIncentivizedAd.Fetch();
		}
	}

}
