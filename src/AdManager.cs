/*
 * Wraps Heyzap ads: a bottom banner, interstitials gated by a cooldown flag, and rewarded ads that
 * run a stored callback once completed. The timeCheck flag is cleared and re-armed through Invoke,
 * 30 seconds after start and 40 seconds after each shown interstitial or completed rewarded ad.
 * The rewarded-ad listener routes completion to onIncentivizedAdSuccess and shows GameManager's
 * bomb image when an ad becomes available. ShowIncentivizedAdForExplodeAll hides that image and
 * sets the callback to start the explodeAll coroutine. Awake stores the component in instance for
 * static access.
 */
using Heyzap;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AdManager : MonoBehaviour
{

    public static AdManager instance;

    
    /// <summary>
    /// Persisted in PlayerPrefs as 0 or 1, defaulting to 0, so consent is set only on the first
    /// run.
    /// </summary>
    private int HAS_ACCEPTED_GDPR
    {
        get { return PlayerPrefs.GetInt("HAS_ACCEPTED_GDPR", 0); }
        set { PlayerPrefs.SetInt("HAS_ACCEPTED_GDPR", value); }
    }
    private const int startGameDelayTime = 30;
    private const int ad2adDelayTime =40;
    private bool timeCheck;
    void Awake()
    {
        instance = this;


    }

    System.Action adSuccess;

    
    void Start()
    {

        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                onIncentivizedAdSuccess();

            }

            if (adState.Equals("available"))
            {
                GameManager.instance.bombImage.gameObject.SetActive(true);
            }
        };
        
        HZInterstitialAd.AdDisplayListener listener2 = delegate (string adState, string adTag)
        {
        };
        
        HZInterstitialAd.SetDisplayListener(listener2);
        HZIncentivizedAd.SetDisplayListener(listener);
        // Requests a rewarded ad only if none is already loaded.
        fetchIncentivizedAd();
        HZBannerAd.ShowWithOptions(new HZBannerShowOptions { Position = HZBannerShowOptions.POSITION_BOTTOM, });
        reklamAralariAyarlamasi(startGameDelayTime);

        if (HAS_ACCEPTED_GDPR == 0)
        {
            HAS_ACCEPTED_GDPR = 1;
            HeyzapAds.SetGdprConsent(true);
        }
    }

    /// <summary>
    /// Cancelling first leaves only the latest delay pending; for example, after showAd
    /// interstitials stay blocked for 40 seconds even if an earlier timer was due sooner.
    /// </summary>
    public void reklamAralariAyarlamasi(int delayTime)
    {
        timeCheck = false;
        CancelInvoke("timeCheckActivate");
        Invoke("timeCheckActivate", delayTime);

    }
    void timeCheckActivate()
    {
        timeCheck = true;
    }

    public void showAd()
    {
        Debug.Log("Try showing Ad");
        if (canShowAd())
        {
            HZInterstitialAd.Show();
            reklamAralariAyarlamasi(ad2adDelayTime);

        }

    }

    public bool canShowAd()
    {
        Debug.Log("timeCheck : " + timeCheck);
        Debug.Log("isInterstitialAdAvailable : " + isInterstitialAdAvailable());
        // Both the cooldown and a loaded interstitial are needed; either missing returns false.
        if (timeCheck && isInterstitialAdAvailable())
        {
            return true;

        }

        return false;
    }

    public void showIncentivizedAd()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
           
            
            HZIncentivizedAd.Show();
            
        }
    }

    public void fetchIncentivizedAd()
    {
        if (!HZIncentivizedAd.IsAvailable())
        {
            HZIncentivizedAd.Fetch();
        }
    }

  
    public bool isIncentivizedAvailable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public bool isInterstitialAdAvailable()
    {
        return HZInterstitialAd.IsAvailable();
    }

    public void onIncentivizedAdSuccess()
    {
        reklamAralariAyarlamasi(ad2adDelayTime);
        // The callback is cleared after it runs, so one completion grants the reward once.
        if (adSuccess != null)
        {
            adSuccess();
            adSuccess = null;

        }
        // Fetches the next rewarded ad right away so one is ready for the next request.
        HZIncentivizedAd.Fetch();
    }


    public void ShowIncentivizedAdForExplodeAll()
    {
        GameManager.instance.bombImage.gameObject.SetActive(false);

        adSuccess = delegate
        {
            GameManager.instance.StartCoroutine("explodeAll");
        };
      
        showIncentivizedAd();
    }

}
