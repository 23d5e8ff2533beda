// Plays the engine's part for the scripts in src/: what Unity and a game's scene would do, on the stand-ins in stubs/.
using System;
using Facebook;
using Prime31;
using TordeRel.AdProvider;
using UnityEngine;

// The ad network and the Facebook account, as the stand-ins serve them.
Chartboost.rewardedVideoInventory["Shop"] = 25;
FacebookServer.firstName = "Ada";
FacebookServer.grantsPermission = true;

// A GameObject with the Chartboost provider, its fields set as the inspector would.
AdProviderImplementation_Chartboost_Android chartboost =
    new GameObject("Ads").AddComponent<AdProviderImplementation_Chartboost_Android>();
chartboost.appID = "example-app";
chartboost.appSignature = "example-signature";
chartboost.cacheAllLocationsOnInit = true;
chartboost.location_Default.internalLocationID = "Shop";
chartboost.location_Default.supportRewardedVideos = true;

PlayerReward reward = null;
AdProvider._OnRewardPlayerEvent = r => reward = r;
chartboost.Init();
EngineLoop.RunFramesUntil(() => chartboost.HasCachedRewardedVideo(AdLocation.Default), 5);
chartboost.ShowFullscreenAd(AdLocation.Default, AdType.FullscreenAd);
EngineLoop.RunFramesUntil(() => reward != null, 5);
Console.WriteLine("Reward: " + (reward == null ? "none" : reward.amount + " " + reward.id));

// A picture posted through the Facebook controller.
SingletonMonoBehaviour<FacebookAuthorizerController>.Instance.applicationId = "example-facebook-app";
object answer = null;
FacebookController.PostImage(new byte[] { 137, 80, 78, 71 }, "My high score", (error, text) => answer = text,
    () => answer = "failed");
EngineLoop.RunFramesUntil(() => answer != null, 5);
Console.WriteLine("Posted image: " + (answer ?? "no answer"));
