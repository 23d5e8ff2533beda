/*
 * Declares no members; all behavior comes from the AdMob base class.
 */
using UnityEngine;

public class AdProviderImplementation_AdMob_Android : AdProviderImplementation_AdMob
{


}
