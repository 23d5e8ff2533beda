/*
 * Declares no members; it reuses the AdMob implementation unchanged.
 */
using UnityEngine;

public class AdProviderImplementation_AdMob_iOS : AdProviderImplementation_AdMob {

}
