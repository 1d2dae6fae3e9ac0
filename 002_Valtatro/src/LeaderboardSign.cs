/*
 * Shows one leaderboard entry as a sign on the track. Configure sets the entry and hides the
 * display surface, then loads the entry's icon in a coroutine. The icon is shown only if the sign
 * still holds that same entry when loading ends. Each frame Update marks the entry passed once the
 * player's track z reaches the sign. It then sets the display's tint alpha from the distance to
 * the player and a smoothed random flicker.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Leaderboards;

public class LeaderboardSign : TrackSign
{
	public LeaderboardEntry Entry;
	public GameObject DisplaySurface;
	public Color DisplayTintColor;
	public float DisplayFadeDistance = 150.0f;

	private bool passed = false;
	private float flicker = 0.5f;
	private float flickerSmoothing = 0.1f;
	private float flickerVelocity = 0.0f;

	private LeaderboardIcon Icon { get { return Entry.Icon; } }

	private void OnEnable()
	{
		passed = false;
	}

	private void Update()
	{
		if (!Singleton<GameManager>.Instance.Player)
			return;

		float playerTrackZ = Singleton<GameManager>.Instance.Player.Controller.TrackPosition.z;

		// check if the player has passed this sign so we can mark it
		if (!passed && playerTrackZ >= TrackPosition.z)
		{
			Entry.Pass();
			passed = true;
		}

		// fading
		float distance = TrackPosition.z - playerTrackZ;
		// Fade is 1 at or behind the sign and 0 at DisplayFadeDistance or more ahead; with 150, a
		// sign 75 ahead gets 0.5.
		float trackFade = 1.0f - Mathf.Clamp(distance / (float)DisplayFadeDistance, 0, 1.0f);

		// flickering
		float flickerTarget = UnityEngine.Random.value;
		flicker = Mathf.SmoothDamp(flicker, flickerTarget, ref flickerVelocity, flickerSmoothing);

		Color tint = DisplayTintColor;
		DisplaySurface.renderer.material.SetColor("_TintColor", new Color(tint.r, tint.g, tint.b, tint.a * trackFade * flicker));
	}

	public void Configure(LeaderboardEntry entry)
	{
		Entry = entry;
		DisplaySurface.renderer.enabled = false;
		StartCoroutine(LoadIcon());
	}

	private IEnumerator LoadIcon()
	{
		// Keeps the entry this load began for, so if Configure runs again mid-load the check below
		// stops the old icon replacing the new one.
		LeaderboardEntry entry = Entry;

		if (!Icon.Loaded)
			yield return StartCoroutine(Icon.Load());
		
		if (Icon.Texture && entry == Entry)
		{
			DisplaySurface.renderer.material.mainTexture = Icon.Texture;
			DisplaySurface.renderer.enabled = true;
		}
	}
}
