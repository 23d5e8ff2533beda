/*
 * Adapts the Prime31 Chartboost plugin to the AdProvider base class. Init subscribes handlers to
 * Chartboost's static events and starts the SDK, and DeInit removes them only if Init ran.
 * Requests to show or cache interstitials, rewarded videos and More Apps pass straight to
 * Chartboost. Callbacks flow back through the base-class notifiers or the AdProvider reward event.
 * The last requested interstitial and rewarded-video locations are kept so that a no-ad failure is
 * reported only for the location last shown.
 */
using UnityEngine;
using Prime31;
using TordeRel.AdProvider;

public class AdProviderImplementation_Chartboost : AdProviderImplementationBase
{
	#region vars
	public string appID;
	public string appSignature;

	public bool pauseUnityDuringMoreApps = true;
	public bool pauseAudioDuringMoreApps;

	/// <summary>
	/// Set true by the cache callback and false by the cache-failure callback; showing More Apps
	/// does not clear it.
	/// </summary>
	private bool _moreAppsCached = false;

	/// <summary>
	/// Guard that keeps Pause and Unpause balanced: repeated pause calls pause once, and unpause
	/// does nothing unless a pause happened.
	/// </summary>
	private bool _pauseCalledForMoreApps = false;

	private bool _isInitialized = false;

	/// <summary>
	/// Set by ShowMoreApps and cleared when More Apps finishes for any reason; the cache callback
	/// reads it to decide whether to pause.
	/// </summary>
	private bool _showMoreAppsRequested = false;

	/// <summary>
	/// Failure callbacks for any other location, such as a background cache, are only logged.
	/// </summary>
	private string lastRequestedInterstitialLocation;
	private string lastRequestedRewardedVideoLocation;

	#endregion

	#region helper methods

	private void _UnpauseForMoreApps() {
		if (_pauseCalledForMoreApps) {
			ApplicationPauser.Unpause(_ShouldPauseAudio());
			_pauseCalledForMoreApps = false;
		}
	}

	private void _PauseForMoreApps() {
		if (!_pauseCalledForMoreApps) {
			ApplicationPauser.Pause(_ShouldPauseAudio());
			_pauseCalledForMoreApps = true;
		}
	}

	#endregion

	#region events

	private void _OnFinishInterstitialEvent( string location, string reason ) {
		Debug.Log( "Chartboost:_OnFinishInterstitialEvent: " + location + " Reason: " + reason );
	}

	private void _OnFinishMoreAppsEvent( string location, string reason ) {
		Debug.Log( "Chartboost:_OnFinishMoreAppsEvent: " + reason );

		// if the user dismissed the More Apps, unpause
		if( reason == "close" || reason == "dismiss" ) {
			_UnpauseForMoreApps();
		}

		_showMoreAppsRequested = false;
	}

	private void _OnMoreAppsCached( string location )
	{
		Debug.Log( "Chartboost:_OnMoreAppsCached " );
		_moreAppsCached = true;

		// if there was a request to show more apps, pause Unity
		if (_showMoreAppsRequested && pauseUnityDuringMoreApps) {
			_PauseForMoreApps();
		}
	}

	private void _OnFailedToCacheMoreApps(string location, string error)
	{
		Debug.Log( "Chartboost:_OnFailedToCacheMoreApps  Error: " + error );
		_moreAppsCached = false;
	}

	private void _OnInterstitialCached( string location )
	{
		Debug.Log( "Chartboost:_OnInterstitialCached: " + location );

		_NotifyFullScreenAdCached( location );
	}

	private void _OnFailedToLoadRewardedVideo( string location, string error ) {
		Debug.Log( "Chartboost:_OnFailedToLoadRewardedVideo: " + location + " Error: " + error );
		
		// Example: if the last show was for "Default", a failure for "LevelEnd" is only logged.
		if (lastRequestedRewardedVideoLocation == location) {
			// Either of these two error strings counts as no ad found; any other error is only
			// logged.
			if (error == "NO_AD_FOUND" || error == "CBLoadErrorNoAdFound") {
				_NotifyLastRewardedVideoNotAvailable( location );
			}
		}
	}

	private void _OnFailedToCacheInterstitial( string location, string error ) {
		Debug.Log( "Chartboost:_OnFailedToCacheInterstitial: " + location + " Error: " + error );

		if (lastRequestedInterstitialLocation == location) {
			if (error == "NO_AD_FOUND" || error == "CBLoadErrorNoAdFound") {
				_NotifyLastFullScreenAdNotAvailable();
			}
		}
	}
	#endregion


	#region public methods
	/// <summary>
	/// Each call adds every handler again, so calling it twice without _DeRegisterEvents makes each
	/// callback run twice.
	/// </summary>
	public void _RegisterEvents () {
		Chartboost.didFinishMoreAppsEvent += _OnFinishMoreAppsEvent;
		Chartboost.didFinishInterstitialEvent += _OnFinishInterstitialEvent;

		Chartboost.didCacheInterstitialEvent += _OnInterstitialCached;
		Chartboost.didFailToCacheInterstitialEvent += _OnFailedToCacheInterstitial;

		Chartboost.didCacheMoreAppsEvent += _OnMoreAppsCached;
		Chartboost.didFailToCacheMoreAppsEvent += _OnFailedToCacheMoreApps;

		Chartboost.didFailToLoadRewardedVideoEvent += _OnFailedToLoadRewardedVideo;
		Chartboost.didCompleteRewardedVideoEvent += _OnRewardedVideoCompleted;
	}

	public void _DeRegisterEvents () {
		Chartboost.didFinishMoreAppsEvent -= _OnFinishMoreAppsEvent;
		Chartboost.didFinishInterstitialEvent -= _OnFinishInterstitialEvent;

		Chartboost.didCacheInterstitialEvent -= _OnInterstitialCached;
		Chartboost.didFailToCacheInterstitialEvent -= _OnFailedToCacheInterstitial;

		Chartboost.didCacheMoreAppsEvent -= _OnMoreAppsCached;
		Chartboost.didFailToCacheMoreAppsEvent -= _OnFailedToCacheMoreApps;

		Chartboost.didFailToLoadRewardedVideoEvent -= _OnFailedToLoadRewardedVideo;
		Chartboost.didCompleteRewardedVideoEvent -= _OnRewardedVideoCompleted;
	}

	public override void Init() {
		_RegisterEvents ();
		Debug.Log( "Chartboost: Init Ad Provider Chartboost" );
		// The same appID and appSignature are passed for both credential pairs.
		Chartboost.init( appID, appSignature, appID, appSignature, true );
		_isInitialized = true;
		this.InitBase();
	}

	public override void DeInit() {
		// Calling DeInit before Init, or twice, does nothing.
		if (_isInitialized == true) {
			_DeRegisterEvents();
			_isInitialized = false;
		}
	}

	public override void ShowMoreApps()
	{
		Debug.Log( "Chartboost: ShowMoreApps" );
		_showMoreAppsRequested = true;
		// Uses the fixed location "None"; pausing waits for _OnMoreAppsCached.
		Chartboost.showMoreApps("None");
	}

	private bool _ShouldPauseAudio() {
		return pauseAudioDuringMoreApps;
	}

	public override void CacheMoreApps() {
		Debug.Log( "Chartboost: CacheMoreApps" );
		// Same fixed location as ShowMoreApps.
		Chartboost.cacheMoreApps("None");
	}

	public override bool HasCachedMoreApps() {
		return _moreAppsCached;
	}

	/// <summary>
	/// IAP state reports are ignored by this provider.
	/// </summary>
	public override void ReportIAPState(AdProvider.InAppPurchase iap, AdProvider.InAppPurchaseState state) {
	}

	protected override void _CacheFullscreenAd( string internalLocationID )
	{
		Debug.Log( "Chartboost: CacheInterstitial: " + internalLocationID );
		Chartboost.cacheInterstitial(internalLocationID);
	}

	protected override void _CacheRewardedVideo( string internalLocationID ) {
		Debug.Log( "Chartboost: cacheRewardedVideo: " + internalLocationID );
		Chartboost.cacheRewardedVideo(internalLocationID);
	}


	protected override void _ShowFullscreenAd( string internalLocationID ) {
		Debug.Log( "Chartboost: ShowInterstitial: " + internalLocationID );

		// A null or empty location becomes "Default", so the stored location matches the name
		// Chartboost reports in its failure callback.
		if (string.IsNullOrEmpty(internalLocationID)) {
			// the default location for chartboost is "Default"
			internalLocationID = "Default";
		}

		// keep track of the last request
		lastRequestedInterstitialLocation = internalLocationID;

		Chartboost.showInterstitial(internalLocationID);


		// The same location is cached again right after showing, so a later show can find a fresh
		// ad.
		_CacheFullscreenAd( internalLocationID );
	}

	protected override bool _HasCachedFullscreenAd( string internalLocationID )
	{
		// Same normalisation as _ShowFullscreenAd, so the check and the show query the same
		// location.
		if (string.IsNullOrEmpty(internalLocationID)) {
			// the default location for chartboost is "Default"
			internalLocationID = "Default";
		}

		return Chartboost.hasCachedInterstitial(internalLocationID);
	}
	
	protected override void _ShowRewardedVideo( string internalLocationID ) {
		Debug.Log( "Chartboost:_ShowRewardedVideo: " + internalLocationID );

		// keep track of the last request
		lastRequestedRewardedVideoLocation = internalLocationID;

		Chartboost.showRewardedVideo(internalLocationID);
	}
	
	protected override bool _HasCachedRewardedVideo( string internalLocationID )
	{
		return Chartboost.hasCachedRewardedVideo( internalLocationID );
	}

	private void _OnRewardedVideoCompleted( int creditsAmount ) {
		Debug.Log( "Chartboost:_OnRewardedVideoCompleted. Credits: " + creditsAmount );

		// With no subscriber, the credits are dropped.
		if (AdProvider._OnRewardPlayerEvent != null) {
			// Example: creditsAmount 5 gives PlayerReward("credits", 5, 0).
			PlayerReward reward = new PlayerReward ("credits", creditsAmount, 0);
			AdProvider._OnRewardPlayerEvent (reward);		
		}

	}

	public override AdProviderImplementationFeatures GetSupportedFeatures() {
		AdProviderImplementationFeatures result = new AdProviderImplementationFeatures ();
		result.supportsFullscreenAds = true;
		result.supportsMoreApps = true;
		result.supportsRewardedVideos = true;

		return result;
	}


	#endregion
}
