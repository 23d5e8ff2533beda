using System;
using System.Collections.Generic;
using Prime31;
using TordeRel.AdProvider;
using UnityEngine;
using Xunit;

namespace TordeRelTests
{
    public class AdProviderTests : IDisposable
    {
        readonly List<string> interstitialsShown = new List<string>();
        readonly List<string> interstitialsFailed = new List<string>();
        readonly List<PlayerReward> rewards = new List<PlayerReward>();
        readonly List<AdLocation> notAvailable = new List<AdLocation>();
        int adMobShown;
        int adMobAnswers;
        AdProviderImplementationBase provider;

        public AdProviderTests()
        {
            EngineLoop.Reset();
            Chartboost.didFinishInterstitialEvent += OnChartboostShown;
            Chartboost.didFailToCacheInterstitialEvent += OnChartboostFailed;
            AdMobAndroidManager.interstitialPresentingScreenEvent += OnAdMobShown;
            AdMobAndroidManager.interstitialReceivedAdEvent += OnAdMobAnswer;
            AdMobAndroidManager.interstitialFailedToReceiveAdEvent += OnAdMobFailed;
            AdProvider._OnRewardPlayerEvent = rewards.Add;
            AdProvider._OnInterstitialNotAvailableEvent = (p, location) => notAvailable.Add(location);
        }

        public void Dispose()
        {
            provider.DeInit();
            Chartboost.didFinishInterstitialEvent -= OnChartboostShown;
            Chartboost.didFailToCacheInterstitialEvent -= OnChartboostFailed;
            AdMobAndroidManager.interstitialPresentingScreenEvent -= OnAdMobShown;
            AdMobAndroidManager.interstitialReceivedAdEvent -= OnAdMobAnswer;
            AdMobAndroidManager.interstitialFailedToReceiveAdEvent -= OnAdMobFailed;
            AdProvider._OnRewardPlayerEvent = null;
            AdProvider._OnInterstitialNotAvailableEvent = null;
            EngineLoop.Reset();
        }

        void OnChartboostShown(string location, string reason) { interstitialsShown.Add(location); }
        void OnChartboostFailed(string location, string error) { interstitialsFailed.Add(location); }
        void OnAdMobShown() { adMobShown++; }
        void OnAdMobAnswer() { adMobAnswers++; }
        void OnAdMobFailed(string reason) { adMobAnswers++; }

        T Add<T>(string defaultLocationID) where T : AdProviderImplementationBase
        {
            T added = new GameObject("Ads").AddComponent<T>();
            added.location_Default.internalLocationID = defaultLocationID;
            provider = added;
            return added;
        }

        static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++)
                EngineLoop.RunFrame();
        }

        [Fact]
        public void AdMobCachesOnInitShowsAtOnceAndRequestsTheNextOne()
        {
            AdMobAndroid.inventory.Add("admob-1");
            AdProviderImplementation_AdMob admob = Add<AdProviderImplementation_AdMob_Android>("admob-1");
            admob.cacheAllLocationsOnInit = true;
            admob.Init();
            Assert.True(EngineLoop.RunFramesUntil(() => admob.HasCachedFullscreenAd(AdLocation.Default), 2));

            admob.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            Assert.False(admob.HasCachedFullscreenAd(AdLocation.Default));
            Assert.True(EngineLoop.RunFramesUntil(() => admob.HasCachedFullscreenAd(AdLocation.Default), 2));
            Assert.Equal(1, adMobShown);
            Assert.Equal(2, adMobAnswers);

            admob.DeInit();
            admob.location_GameStart.internalLocationID = "admob-1";
            admob.ShowFullscreenAd(AdLocation.GameStart, AdType.FullscreenAd);
            RunFrames(3);
            Assert.Equal(2, adMobShown);
            admob.CacheFullscreenAd(AdLocation.Default);
            RunFrames(3);
            Assert.False(admob.HasCachedFullscreenAd(AdLocation.Default));
        }

        [Fact]
        public void AdMobShowsAsSoonAsReceivedAndAsksAgainAfterAFailedRequest()
        {
            AdProviderImplementation_AdMob admob = Add<AdProviderImplementation_AdMob_iOS>("");
            admob.location_GameStart.internalLocationID = "admob-2";
            admob.Init();
            admob.CacheFullscreenAd(AdLocation.Default);
            admob.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            RunFrames(3);
            Assert.Equal(0, adMobAnswers);

            admob.ShowFullscreenAd(AdLocation.GameStart, AdType.FullscreenAd);
            RunFrames(3);
            Assert.Equal(1, adMobAnswers);
            Assert.Equal(0, adMobShown);

            AdMobAndroid.inventory.Add("admob-2");
            admob.ShowFullscreenAd(AdLocation.GameStart, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => adMobShown == 1, 2));
        }

        [Fact]
        public void AdMobBannerIsCachedHiddenShownHiddenRefreshedAndCreatedAgainAfterAFailure()
        {
            AdMobAndroid.inventory.Add("banner-1");
            AdProviderImplementation_AdMob admob = Add<AdProviderImplementation_AdMob_Android>("admob-3");
            admob.banner_internalLocationID = "banner-1";
            admob.Init();

            admob.CacheBanner(BannerPlacement.TopLeft);
            RunFrames(3);
            Assert.True(AdMobAndroid.isBannerCreated);
            Assert.Equal(AdMobAdPlacement.TopLeft, AdMobAndroid.bannerPlacement);
            Assert.False(AdMobAndroid.isBannerVisible);

            admob.ShowBanner();
            Assert.True(AdMobAndroid.isBannerVisible);
            admob.HideBanner();
            Assert.False(AdMobAndroid.isBannerVisible);
            admob.ShowBanner();
            admob.RefreshBanner();
            RunFrames(3);
            Assert.True(AdMobAndroid.isBannerVisible);

            AdMobAndroid.inventory.Remove("banner-1");
            admob.RefreshBanner();
            RunFrames(3);
            Assert.False(AdMobAndroid.isBannerVisible);
            AdMobAndroid.inventory.Add("banner-1");
            admob.ShowBanner();
            RunFrames(3);
            Assert.True(AdMobAndroid.isBannerVisible);
        }

        [Fact]
        public void ChartboostInitPassesTheAppAndShowsAndCachesPerLocation()
        {
            Chartboost.interstitialInventory.Add("cb-1");
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_Android>("cb-1");
            chartboost.appID = "app-1";
            chartboost.appSignature = "signature-1";
            chartboost.cacheAllLocationsOnInit = true;
            chartboost.Init();
            Assert.Equal("app-1", Chartboost.appId);
            Assert.Equal("signature-1", Chartboost.appSignature);
            Assert.True(EngineLoop.RunFramesUntil(() => chartboost.HasCachedFullscreenAd(AdLocation.Default), 2));

            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => interstitialsShown.Count == 1, 2));
            Assert.Equal("cb-1", interstitialsShown[0]);
            Assert.True(EngineLoop.RunFramesUntil(() => chartboost.HasCachedFullscreenAd(AdLocation.Default), 2));
        }

        [Fact]
        public void ChartboostRewardedVideoRewardsItsCredits()
        {
            Chartboost.rewardedVideoInventory["cb-2"] = 30;
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_iOS>("cb-2");
            chartboost.location_Default.supportRewardedVideos = true;
            chartboost.cacheAllLocationsOnInit = true;
            chartboost.Init();
            Assert.True(EngineLoop.RunFramesUntil(() => chartboost.HasCachedRewardedVideo(AdLocation.Default), 2));

            chartboost.ShowRewardedVideo(AdLocation.Default);
            Assert.True(EngineLoop.RunFramesUntil(() => rewards.Count == 1, 2));
            Assert.Equal("credits", rewards[0].id);
            Assert.Equal(30, rewards[0].amount);
            Assert.Equal(0, rewards[0].totalAmount);
            Assert.False(chartboost.HasCachedRewardedVideo(AdLocation.Default));
        }

        [Fact]
        public void ChartboostVideoWithoutAnAdFallsBackToAnInterstitialElseReportsTheLocation()
        {
            Chartboost.interstitialInventory.Add("cb-3");
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_Android>("cb-3");
            chartboost.location_Default.supportRewardedVideos = true;
            chartboost.location_GameStart.internalLocationID = "cb-4";
            chartboost.location_GameStart.supportRewardedVideos = true;
            chartboost.Init();

            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => interstitialsShown.Contains("cb-3"), 2));
            Assert.Empty(rewards);
            Assert.Empty(notAvailable);

            chartboost.ShowFullscreenAd(AdLocation.GameStart, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => notAvailable.Count > 0, 2));
            Assert.All(notAvailable, location => Assert.Equal(AdLocation.GameStart, location));
        }

        [Fact]
        public void ChartboostMoreAppsPausesTheGameWhileItsPageIsOpen()
        {
            Chartboost.moreAppsInventory.Add("None");
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_Android>("cb-5");
            chartboost.pauseAudioDuringMoreApps = true;
            chartboost.Init();
            chartboost.CacheMoreApps();
            Assert.True(EngineLoop.RunFramesUntil(() => chartboost.HasCachedMoreApps(), 2));
            Assert.Equal(1, Time.timeScale);

            chartboost.ShowMoreApps();
            Assert.True(EngineLoop.RunFramesUntil(() => Time.timeScale == 0, 2));
            Assert.True(AudioListener.pause);
            Chartboost.closeMoreApps();
            Assert.True(EngineLoop.RunFramesUntil(() => Time.timeScale == 1, 2));
            Assert.False(AudioListener.pause);
        }

        [Fact]
        public void TimeCapAndPromotionDecideWhetherAnAdShows()
        {
            Chartboost.interstitialInventory.Add("cb-6");
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_Android>("cb-6");
            chartboost.location_Default.minimumMinutesBetweenAdDisplay = 0.01f;
            chartboost.location_Default.supportPromotion = false;
            chartboost.Init();
            Assert.False(chartboost.WillShowFullScreenAdNow(AdLocation.Default, AdType.Promotion));
            Assert.False(chartboost.WillShowFullScreenAdNow(AdLocation.GameStart, AdType.FullscreenAd));

            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            EngineLoop.RunFramesUntil(() => false, 0.3f);
            Assert.Single(interstitialsShown);

            EngineLoop.RunFramesUntil(() => false, 0.4f);
            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.Promotion);
            RunFrames(3);
            Assert.Single(interstitialsShown);
            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => interstitialsShown.Count == 2, 2));
        }

        [Fact]
        public void RewardedVideoCapSwitchesToAnInterstitial()
        {
            Chartboost.interstitialInventory.Add("cb-7");
            Chartboost.rewardedVideoInventory["cb-7"] = 5;
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_Android>("cb-7");
            chartboost.location_Default.supportRewardedVideos = true;
            chartboost.location_Default.minimumMinutesBetweenRewardedVideos = 1;
            chartboost.Init();

            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => rewards.Count == 1, 2));
            chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
            Assert.True(EngineLoop.RunFramesUntil(() => interstitialsShown.Count == 1, 2));
            Assert.Single(rewards);
        }

        [Fact]
        public void CacheAllFullscreenAdsSendsOneRequestPerIdAndSkipsUncachedLocations()
        {
            AdProviderImplementation_Chartboost chartboost = Add<AdProviderImplementation_Chartboost_Android>("cb-8");
            chartboost.location_GameStart.internalLocationID = "cb-8";
            chartboost.location_LevelStart.internalLocationID = "cb-9";
            chartboost.location_LevelStart.cache = false;
            chartboost.location_Custom2.internalLocationID = "cb-10";
            chartboost.Init();

            chartboost.CacheAllFullscreenAds();
            RunFrames(3);
            Assert.Equal(new[] { "cb-8", "cb-10" }, interstitialsFailed);
        }
    }
}
