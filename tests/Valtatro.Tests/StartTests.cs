/*
 * Checks the start of the game: the preloader's loading bar grows frame by frame before the intro,
 * and a setting saved in one run changes what the next run does. It also checks that the intro
 * reaches the game scene either by a Skip click or on its own, and that the Prime31 log helpers
 * write indented JSON to the console.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

namespace Valtatro.Tests
{
	public class StartTests : Play
	{
		[Fact]
		public void PreloaderFillsTheBarThenLoadsTheIntroOnANewInstall()
		{
			Start();
			Assert.Equal("Preloader", Engine.LoadedScene);
			Engine.Frame();
			// The bar's x scale after one frame is the baseline, and five more frames must make it
			// strictly larger, so a bar that stands still fails.
			float first = ((PreloaderViewModel)UnityEngine.Object.FindObjectOfType(typeof(PreloaderViewModel))).context.LoadingBarScale.x;
			Engine.Frames(5);
			Assert.Contains("LoadingBarScale", Do("screen"));
			Assert.True(((PreloaderViewModel)UnityEngine.Object.FindObjectOfType(typeof(PreloaderViewModel))).context.LoadingBarScale.x > first);
			WaitFor("Intro");
		}

		[Fact]
		public void ASettingSavedInOneRunIsReadBackByTheNext()
		{
			Start();
			Settings settings = SettingsManager.Instance.Settings;
			Assert.True(settings.IntroActive);
			settings.IntroActive = false;
			settings.Save();

			// The second Start reads the saved settings, and with the intro turned off it goes on
			// to the game scene.
			Start();
			Assert.False(SettingsManager.Instance.Settings.IntroActive);
			WaitFor("Game");
		}

		// Load and Skip both run LoadGame.
		[Fact]
		public void IntroSkipLoadsTheGame()
		{
			Start();
			WaitFor("Intro");
			Engine.Frame();
			Assert.Equal("clicked Skip" + Environment.NewLine, Do("click Skip"));
			// A skip sets time scale to zero, and the game scene must still arrive within five of
			// waiting.
			Assert.Equal(0.0f, Time.timeScale);
			WaitFor("Game", 5.0f);
		}

		[Fact]
		public void IntroLeftAloneLoadsTheGameByItself()
		{
			Start();
			WaitFor("Intro");
			// With no input the intro hands over to the game, given up to fifteen.
			WaitFor("Game", 15.0f);
		}

		[Fact]
		public void Prime31UtilsLogObjectsAsIndentedJson()
		{
			StringWriter log = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(log);
			try
			{
				Prime31.Utils.logObject(new System.Collections.Generic.Dictionary<string, object> { { "name", "Fox" }, { "coins", 3 } });
				Prime31.Utils.prettyPrintJson("{\"a\":[1,2]}");
			}
			finally
			{
				Console.SetOut(console);
			}
			// Carriage returns are dropped so the patterns can match a newline followed by
			// indentation whatever line endings were written.
			string text = log.ToString().Replace("\r", "");
			Assert.Contains("\"name\": \"Fox\"", text);
			Assert.Matches("\\{\n\\s+\"", text);
			Assert.Matches("\"a\": \\[\n\\s+1,", text);
		}
	}
}
