/*
 * Empty subclass of AbstractManager in the Prime31 namespace; it adds no members.
 */
using UnityEngine;


namespace Prime31
{
	public class AdMobManager : AbstractManager
	{
	}
}
