/*
 * Wraps the AdMob plugin calls and the AdMobAndroidManager events behind the ad provider base
 * class, for one interstitial and one banner. Init subscribes the event handlers, which then keep
 * the interstitial flags in step with requests, receipts and failures. A show request displays a
 * received interstitial at once and re-requests after 0.5 s; otherwise it waits and displays when
 * the received event arrives. The banner is created once, and when created hidden it is hidden
 * again on receipt and after a 0.5 s delay unless ShowBanner clears the flag first.
 */
using UnityEngine;
using TordeRel;

public class AdProviderImplementation_AdMob : TordeRel.AdProvider.AdProviderImplementationBase
{
    /// <summary>
    /// Passed to createBanner as the banner's location; since the banner is created only once, a
    /// change takes effect only after the created flag is reset.
    /// </summary>
    public string banner_internalLocationID;

    bool _pauseCalled;
    bool _isInitialized;
    bool _isBannerCreated;
    /// <summary>
    /// Set when a banner is created hidden; cleared by ShowBanner, by the first received banner, or
    /// by a failed receive.
    /// </summary>
    bool _hideBannerOnAdReceive;
    /// <summary>
    /// True from a request until its received or failed event, so repeated cache or show calls send
    /// no duplicate request.
    /// </summary>
    bool _wasInterstitialRequested;
    /// <summary>
    /// One flag for every location, so any location reports the same cached interstitial.
    /// </summary>
    bool _wasInterstitialReceived;
    /// <summary>
    /// Set when a show is asked for before an ad has arrived; the received handler then displays
    /// it.
    /// </summary>
    bool _showInterstitialAsSoonAsReceived;
    /// <summary>
    /// Carries the location from _ShowInterstitial to the delayed re-request.
    /// </summary>
    string locationTmp;
    TordeRel.AdProvider.BannerPlacement _bannerPlacement;

    void _Unpause()
    {
        if (_pauseCalled)
        {
            ApplicationPauser.Unpause(true);
            _pauseCalled = false;
        }
    }

    void _RegisterEvents()
    {
        AdMobAndroidManager.interstitialDismissingScreenEvent += _OnDismissInterstitialEvent;
        AdMobAndroidManager.interstitialPresentingScreenEvent += _OnInterstitialShown;
        AdMobAndroidManager.interstitialFailedToReceiveAdEvent += _FailedToReceiveInterstitial;
        AdMobAndroidManager.interstitialReceivedAdEvent += _OnInterstitialReceivedEvent;

        AdMobAndroidManager.receivedAdEvent += _OnReceivedAdEvent;
        AdMobAndroidManager.failedToReceiveAdEvent += _OnFailedToReceivedAdEvent;
    }

    void _DeRegisterEvents()
    {
        AdMobAndroidManager.interstitialDismissingScreenEvent -= _OnDismissInterstitialEvent;
        AdMobAndroidManager.interstitialPresentingScreenEvent -= _OnInterstitialShown;
        AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= _FailedToReceiveInterstitial;
        AdMobAndroidManager.interstitialReceivedAdEvent -= _OnInterstitialReceivedEvent;

        AdMobAndroidManager.receivedAdEvent -= _OnReceivedAdEvent;
        AdMobAndroidManager.failedToReceiveAdEvent -= _OnFailedToReceivedAdEvent;
    }


    /// <summary>
    /// Events are registered before InitBase, because InitBase may request interstitials at once
    /// and their results must reach the handlers.
    /// </summary>
    public override void Init()
    {
        Debug.Log("AdMob: Init Ad Provider AdMob");

        if (!_isInitialized)
        {
            _RegisterEvents();
            _isInitialized = true;

            InitBase();
        }
    }

    /// <summary>
    /// Unsubscribes and clears the flag so a later Init can register again without doubled
    /// handlers.
    /// </summary>
    public override void DeInit()
    {
        if (_isInitialized)
        {
            _DeRegisterEvents();
            _isInitialized = false;
        }
    }

    void _FailedToReceiveInterstitial(string location)
    {
        Debug.Log("AdMob:_FailedToLoadInterstitial: " + location);
        _wasInterstitialRequested = false;
        _wasInterstitialReceived = false;
    }

    void _OnInterstitialShown()
    {
        Debug.Log("AdMob: _OnInterstitialShown: ");
    }

    void _OnFinishInterstitialEvent(string reason)
    {
        Debug.Log("AdMob:_OnFinishInterstitialEvent: " + reason);
    }

    void _OnDismissInterstitialEvent()
    {
        Debug.Log("AdMob:_OnDismissInterstitialEvent: ");
    }

    void _OnReceivedAdEvent()
    {
        Debug.Log("AdMob:_OnReceivedAdEvent: ");
        _HideInitialBanner();
    }

    void _OnFailedToReceivedAdEvent(string error)
    {
        Debug.Log("AdMob:_OnFailedToReceivedAdEvent: " + error);
        // Resetting the created flag makes the next CacheBanner or ShowBanner call createBanner
        // again.
        _isBannerCreated = false;
        _hideBannerOnAdReceive = false;
    }

    /// <summary>
    /// Clears the flag on the first received banner, so later refreshed ads of a shown banner are
    /// not hidden.
    /// </summary>
    void _HideInitialBanner()
    {
        if (_hideBannerOnAdReceive)
        {
            _hideBannerOnAdReceive = false;
            HideBanner();
            return;
        }
    }

    /// <summary>
    /// Run by name 0.5 s after creation; it leaves the flag set, so a later received event still
    /// hides the banner.
    /// </summary>
    void _HideInitialBannerAfterDelay()
    {
        if (_hideBannerOnAdReceive)
        {
            _HideBanner();
            return;
        }
    }

    void _OnInterstitialReceivedEvent()
    {
        Debug.Log("AdMob: InterstitialReceived");

        _wasInterstitialRequested = false;
        _wasInterstitialReceived = true;
        if (_showInterstitialAsSoonAsReceived)
        {
            _displayInterstitial();
        }
    }

    /// <summary>
    /// Both flags are cleared so the next show waits for a fresh request instead of reusing the
    /// displayed ad.
    /// </summary>
    void _displayInterstitial()
    {
        AdMobAndroid.displayInterstital();
        _showInterstitialAsSoonAsReceived = false;
        _wasInterstitialReceived = false;
    }

    /// <summary>
    /// Example: with an ad received, it displays it and re-requests 0.5 s later; with none, it
    /// marks a pending show and requests only if no request is outstanding.
    /// </summary>
    void _ShowInterstitial(string location)
    {
        if (_wasInterstitialReceived)
        {
            _displayInterstitial();

            // send new request for smooth user experience
            locationTmp = location;
            // Invoke looks the method up by its string name, so renaming
            // _CacheInterstitialAtTmpLocation breaks this call without a compile error.
            Invoke("_CacheInterstitialAtTmpLocation", 0.5f);
        }
        else
        {
            _showInterstitialAsSoonAsReceived = true;
            if (!_wasInterstitialRequested)
                _CacheInterstitial(location);
        }
    }

    void _CacheInterstitialAtTmpLocation()
    {
        if (!string.IsNullOrEmpty(locationTmp))
        {
            _CacheInterstitial(locationTmp);
            // Cleared after use, so a second delayed call only logs the warning.
            locationTmp = null;
        }
        else
        {
            Debug.LogWarning("locationTmp == null");
        }
    }

    void _CacheInterstitial(string location)
    {
        if (location != string.Empty && !_wasInterstitialRequested)
        {
            Debug.Log("AdMob: CacheInterstitial");
            AdMobAndroid.requestInterstital(location);
            _wasInterstitialRequested = true;
            // A new request marks the old ad as no longer ready.
            _wasInterstitialReceived = false;
        }
    }

    protected override void _CacheFullscreenAd(string internalLocationID)
    {
        _CacheInterstitial(internalLocationID);
    }

    protected override void _ShowFullscreenAd(string internalLocationID)
    {
        _ShowInterstitial(internalLocationID);
    }

    protected override bool _HasCachedFullscreenAd(string internalLocationID)
    {
        // The location ID is ignored; the single shared flag answers for all locations.
        return _wasInterstitialReceived;
    }

    /// <summary>
    /// Only fullscreen ads and banners are reported; every other feature flag keeps its default
    /// false.
    /// </summary>
    public override TordeRel.AdProvider.AdProviderImplementationFeatures GetSupportedFeatures()
    {
        TordeRel.AdProvider.AdProviderImplementationFeatures f = new TordeRel.AdProvider.AdProviderImplementationFeatures();
        f.supportsFullscreenAds = true;
        f.supportsBanners = true;
        return f;
    }

    public override void ReportIAPState(TordeRel.AdProvider.AdProvider.InAppPurchase iap, TordeRel.AdProvider.AdProvider.InAppPurchaseState state)
    {
    }

    #region More Apps

    public override bool HasCachedMoreApps()
    {
        // not supported
        return false;
    }

    public override void CacheMoreApps()
    {
        // not supported
    }

    public override void ShowMoreApps()
    {
        // not supported
    }

    #endregion 

    #region Banner

    public override void CacheBanner(TordeRel.AdProvider.BannerPlacement placement)
    {
        _bannerPlacement = placement;
        _CreateBannerIfNecessary(true);
    }

    AdMobAdPlacement _ToAdMobBannerPlacement(TordeRel.AdProvider.BannerPlacement placement)
    {
        switch (placement)
        {
            case TordeRel.AdProvider.BannerPlacement.BottomCenter:
            // Any placement not listed below falls through to BottomCenter.
            default:
                return AdMobAdPlacement.BottomCenter;

            case TordeRel.AdProvider.BannerPlacement.BottomLeft:
                return AdMobAdPlacement.BottomLeft;

            case TordeRel.AdProvider.BannerPlacement.BottomRight:
                return AdMobAdPlacement.BottomRight;

            case TordeRel.AdProvider.BannerPlacement.TopCenter:
                return AdMobAdPlacement.TopCenter;
            case TordeRel.AdProvider.BannerPlacement.TopLeft:
                return AdMobAdPlacement.TopLeft;
            case TordeRel.AdProvider.BannerPlacement.TopRight:
                return AdMobAdPlacement.TopRight;
        }
    }

    void _CreateBannerIfNecessary(bool hideAfterCreation = true)
    {
        if (!_isBannerCreated)
        {
            AdMobAndroid.createBanner(banner_internalLocationID, AdMobAndroidAd.smartBanner, _ToAdMobBannerPlacement(_bannerPlacement));
            _isBannerCreated = true;

            // When true, the banner is hidden on its first receipt and again after 0.5 s, unless
            // the flag is cleared first.
            if (hideAfterCreation)
            {
                _hideBannerOnAdReceive = true;
                Invoke("_HideInitialBannerAfterDelay", 0.5f);
            }
        }
    }

    void _DestroyBanner()
    {
        AdMobAndroid.destroyBanner();
        _isBannerCreated = false;
    }

    /// <summary>
    /// Example on first call: creation sets the hide flag and schedules the delayed hide, then
    /// clearing the flag here makes both hides do nothing, so the banner stays visible.
    /// </summary>
    public override void ShowBanner()
    {
        _CreateBannerIfNecessary(true);
        _hideBannerOnAdReceive = false;
        AdMobAndroid.hideBanner(false);
    }

    public override void HideBanner()
    {
        _HideBanner();
    }

    void _HideBanner()
    {
        AdMobAndroid.hideBanner(true);
    }

    public override void RefreshBanner()
    {
        // Called without checking whether a banner was created.
        AdMobAndroid.refreshAd();
    }

    #endregion


}
