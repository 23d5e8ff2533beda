// Stand-in for Prime31's AdMob Android plugin and the AdMob network behind it: one interstitial and one banner at a time, served from an inventory that the host's part sets.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public abstract class AbstractManager : MonoBehaviour
    {
    }
}

public enum AdMobAndroidAd
{
    smartBanner,
}

public enum AdMobAdPlacement
{
    TopLeft,
    TopCenter,
    TopRight,
    BottomLeft,
    BottomCenter,
    BottomRight,
}

public class AdMobAndroidManager : Prime31.AbstractManager
{
    public static event Action interstitialReceivedAdEvent;
    public static event Action<string> interstitialFailedToReceiveAdEvent;
    public static event Action interstitialPresentingScreenEvent;
    public static event Action interstitialDismissingScreenEvent;
    public static event Action receivedAdEvent;
    public static event Action<string> failedToReceiveAdEvent;

    internal static void OnInterstitialLoaded(bool received, string reason)
    {
        if (received)
            interstitialReceivedAdEvent?.Invoke();
        else
            interstitialFailedToReceiveAdEvent?.Invoke(reason);
    }

    internal static void OnBannerLoaded(bool received, string reason)
    {
        if (received)
            receivedAdEvent?.Invoke();
        else
            failedToReceiveAdEvent?.Invoke(reason);
    }

    internal static void OnInterstitialPresenting()
    {
        interstitialPresentingScreenEvent?.Invoke();
    }

    internal static void OnInterstitialDismissing()
    {
        interstitialDismissingScreenEvent?.Invoke();
    }
}

public static class AdMobAndroid
{
    /// <summary>
    /// The host's part: the ad unit IDs that the network has an ad for.
    /// </summary>
    public static readonly HashSet<string> inventory = new HashSet<string>();

    private static string loadingInterstitial;
    private static bool isInterstitialLoaded;
    private static bool isBannerHidden;
    private static bool isBannerLoaded;
    private static string bannerAdUnitId;

    /// <summary>
    /// What a user sees of the banner.
    /// </summary>
    public static bool isBannerCreated { get { return bannerAdUnitId != null; } }
    public static bool isBannerVisible { get { return isBannerCreated && isBannerLoaded && !isBannerHidden; } }
    public static AdMobAdPlacement bannerPlacement { get; private set; }

    public static void requestInterstital(string adUnitId)
    {
        loadingInterstitial = adUnitId;
        isInterstitialLoaded = false;
        EngineLoop.Post(() =>
        {
            if (loadingInterstitial != adUnitId)
                return;
            loadingInterstitial = null;
            isInterstitialLoaded = inventory.Contains(adUnitId);
            AdMobAndroidManager.OnInterstitialLoaded(isInterstitialLoaded, "No fill for " + adUnitId);
        });
    }

    /// <summary>
    /// Shows the loaded interstitial and uses it up; without one nothing is shown.
    /// </summary>
    public static void displayInterstital()
    {
        if (!isInterstitialLoaded)
        {
            Debug.Log("AdMob stand-in: no interstitial loaded");
            return;
        }
        isInterstitialLoaded = false;
        // Presenting fires one frame later and dismissing the frame after that, with no user
        // action, whereas a real interstitial stays on screen until the user closes it.
        EngineLoop.Post(() =>
        {
            AdMobAndroidManager.OnInterstitialPresenting();
            EngineLoop.Post(AdMobAndroidManager.OnInterstitialDismissing);
        });
    }

    /// <summary>
    /// The size argument is accepted and ignored in this stub, whereas the real plugin uses it to
    /// pick the banner's dimensions; only the ad unit ID and placement are kept.
    /// </summary>
    public static void createBanner(string adUnitId, AdMobAndroidAd size, AdMobAdPlacement placement)
    {
        bannerAdUnitId = adUnitId;
        bannerPlacement = placement;
        isBannerHidden = false;
        isBannerLoaded = false;
        refreshAd();
    }

    public static void destroyBanner()
    {
        bannerAdUnitId = null;
    }

    public static void hideBanner(bool shouldHide)
    {
        isBannerHidden = shouldHide;
    }

    /// <summary>
    /// Loads a new ad into the banner.
    /// </summary>
    public static void refreshAd()
    {
        string adUnitId = bannerAdUnitId;
        EngineLoop.Post(() =>
        {
            if (adUnitId == null || adUnitId != bannerAdUnitId)
                return;
            isBannerLoaded = inventory.Contains(adUnitId);
            AdMobAndroidManager.OnBannerLoaded(isBannerLoaded, "No fill for " + adUnitId);
        });
    }
}
