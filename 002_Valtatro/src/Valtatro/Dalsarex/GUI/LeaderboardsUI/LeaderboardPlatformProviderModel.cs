/*
 * Picks ProviderId from the runtime platform in Awake: GooglePlay on Android, GameCenter on
 * iPhone, Mock otherwise.
 */
using UnityEngine;

namespace Valtatro.Dalsarex.GUI.LeaderboardsUI
{
	public class LeaderboardPlatformProviderModel : LeaderboardProviderModel
	{
	    void Awake()
	    {
	    	RuntimePlatform platform = Application.platform;
			
			if (platform == RuntimePlatform.Android)
			{
				ProviderId = "GooglePlay";
			}
			else if (platform == RuntimePlatform.IPhonePlayer)
			{
				ProviderId = "GameCenter";
			}
			else
			{
				ProviderId = "Mock";
			}
	    }
	}

} //namespace
