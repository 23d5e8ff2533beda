/*
 * Android variant that inherits all Chartboost behaviour unchanged from its base.
 */
using UnityEngine;
using TordeRel.AdProvider;

public class AdProviderImplementation_Chartboost_Android : AdProviderImplementation_Chartboost
{
	public AdProviderImplementation_Chartboost_Android()
	{
	}
}
