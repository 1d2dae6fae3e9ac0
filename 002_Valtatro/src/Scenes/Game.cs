using UnityEngine;

public static partial class Scenes
{
	/// <summary>
	/// The Game scene, in the script order its start-up needs: services and content first, then
	/// the track, the world (player, camera, cops, dropship) and the screens.
	/// </summary>
	public static void Game()
	{
		BuildServices();
		BuildContent();
		BuildTrack();
		BuildWorld();
		BuildGui();
	}
}
