/*
 * Checks the project's NData bindings and button helpers on tiny object trees built at run time: a
 * root whose NguiRootContext holds a screen's context, children whose bindings name a context
 * property by Path, and lists that clone a row prefab per item. Each test changes the context or
 * sends a message, advances the engine with Engine.Frame or Engine.Wait, then asserts on the bound
 * objects.
 */
using System;
using System.IO;
using EZData;
using UnityEngine;
using Valtatro.Dalsarex.GUI.AchievementsUI;
using Valtatro.Dalsarex.GUI.CharactersUI;
using Xunit;
using GameOverRoot = Valtatro.Dalsarex.GUI.GameOverUI.Root;
using GameRoot = Valtatro.Dalsarex.GUI.GameUI.Root;
using PausedRoot = Valtatro.Dalsarex.GUI.PausedUI.Root;

namespace Valtatro.Tests
{
	/// <summary>
	/// The project's own NData bindings and button helpers, on small views built at run time.
	/// </summary>
	public class BindingTests : Play
	{
		/// <summary>
		/// xUnit makes a new instance per test, so each test starts from an engine reset onto its
		/// own Data folder from Play.
		/// </summary>
		public BindingTests()
		{
			Engine.Reset(Data, Path.Combine(AppContext.BaseDirectory, "Resources"));
		}

		/// <summary>
		/// The parent setter keeps the child's world pose; under an inactive parent the child
		/// becomes inactive in the hierarchy and the engine's deactivate call fires for it.
		/// </summary>
		static GameObject Child(GameObject parent, string name)
		{
			GameObject child = new GameObject(name);
			child.transform.parent = parent.transform;
			return child;
		}

		static GameObject View(Context context)
		{
			GameObject view = new GameObject("View");
			view.AddComponent<NguiRootContext>().SetContext(context);
			return view;
		}

		// A list bound to the collection at path, one copy of row per item.
		static GameObject List(GameObject parent, string path, GameObject row, UIDraggableCamera camera = null)
		{
			GameObject list = Child(parent, "List");
			NguiListItemTemplate template = list.AddComponent<NguiListItemTemplate>();
			template.Template = row;
			template.DraggableCamera = camera;
			list.AddComponent<NguiItemsSourceBinding>().Path = path;
			return list;
		}

		[Fact]
		public void BooleanBindingsFollowTheirProperty()
		{
			PausedRoot context = new PausedRoot(null);
			GameObject view = View(context);
			GameObject panel = Child(view, "Panel");
			ActiveBinding active = Child(view, "Active").AddComponent<ActiveBinding>();
			active.Path = "Mute";
			active.Target = panel;

			GameObject faded = Child(view, "Faded");
			UISprite icon = Child(faded, "Icon").AddComponent<UISprite>();
			AlphaBooleanBinding alpha = faded.AddComponent<AlphaBooleanBinding>();
			alpha.Path = "Mute";
			alpha.On = 1.0f;
			alpha.Off = 0.25f;

			GameObject pulsing = Child(view, "Pulsing");
			Animation animation = pulsing.AddComponent<Animation>();
			animation.AddClip(new AnimationClip { length = 5.0f }, "Pulse");
			AnimationEnabledBinding pulse = pulsing.AddComponent<AnimationEnabledBinding>();
			pulse.Path = "Mute";
			pulse.animation = animation;

			GameObject button = Child(view, "Button");
			BoxCollider box = button.AddComponent<BoxCollider>();
			box.size = new Vector3(2, 1, 1);
			button.AddComponent<BoxColliderEnabledBinding>().Path = "Mute";
			UIDragCamera drag = button.AddComponent<UIDragCamera>();
			button.AddComponent<DragCameraEnabledBinding>().Path = "Mute";

			// One frame starts the bindings on Mute's starting value, false for a new PausedRoot:
			// panel hidden, alpha at Off, clip stopped, collider size zeroed, drag camera
			// disabled.
			Engine.Frame();
			Assert.False(panel.activeSelf);
			Assert.Equal(0.25f, icon.alpha);
			Assert.False(animation.isPlaying);
			Assert.Equal(Vector3.zero, box.size);
			Assert.False(drag.enabled);

			context.Mute = true;
			Assert.True(panel.activeSelf);
			Assert.Equal(1.0f, icon.alpha);
			Assert.True(animation.isPlaying);
			// The collider binding switches by size, and turning on restores the (2, 1, 1) set
			// before the first frame.
			Assert.Equal(new Vector3(2, 1, 1), box.size);
			Assert.True(drag.enabled);

			// A second into the clip its time is past zero, so the zero below shows that switching
			// off also rewinds Pulse.
			Engine.Wait(1.0f);
			context.Mute = false;
			Assert.False(panel.activeSelf);
			Assert.False(animation.isPlaying);
			Assert.Equal(0.0f, animation["Pulse"].time);
			Assert.Equal(Vector3.zero, box.size);
		}

		[Fact]
		public void ActiveBindingHidesAfterItsDelayUnlessShownAgain()
		{
			PausedRoot context = new PausedRoot(null);
			context.Mute = true;
			GameObject view = View(context);
			GameObject panel = Child(view, "Panel");
			ActiveBinding active = Child(view, "Active").AddComponent<ActiveBinding>();
			active.Path = "Mute";
			active.Target = panel;
			active.Delay = 0.5f;
			// Scaled time is stopped, so the hide still arriving shows the delay counts unscaled
			// time.
			Time.timeScale = 0.0f;
			Engine.Frame();

			context.Mute = false;
			// 0.4 s is short of the 0.5 s delay, so the panel is still shown; 0.2 s more makes 0.6
			// s, past it.
			Engine.Wait(0.4f);
			Assert.True(panel.activeSelf);
			Engine.Wait(0.2f);
			Assert.False(panel.activeSelf);

			// True then false starts a fresh countdown; true again after 0.3 s cancels the pending
			// hide, so the panel is still shown 0.5 s later.
			context.Mute = true;
			context.Mute = false;
			Engine.Wait(0.3f);
			context.Mute = true;
			Engine.Wait(0.5f);
			Assert.True(panel.activeSelf);
		}

		[Fact]
		public void AnimationEventsOnARowRunItsCommands()
		{
			// The game-over screen plays each achievement row's progress animation, last row first;
			// the clip's events report progress and completion back to the row's context.
			GameOverRoot context = new GameOverRoot(null);
			AchievementContext first = new AchievementContext();
			AchievementContext second = new AchievementContext();
			context.Achievements.Add(first);
			context.Achievements.Add(second);

			// The row template that the list copies; the animation and bindings added to it appear
			// on each copy.
			GameObject row = Engine.MakePrefab("Achievement");
			AnimationClip clip = new AnimationClip { length = 1.0f };
			clip.AddEvent(new AnimationEvent { functionName = "AnimationProgress", time = 0.2f });
			clip.AddEvent(new AnimationEvent { functionName = "AnimationComplete", time = 1.0f });
			Animation animation = row.AddComponent<Animation>();
			animation.AddClip(clip, "Progress");
			AnimationEnabledBinding play = row.AddComponent<AnimationEnabledBinding>();
			play.Path = "AnimateProgress";
			play.animation = animation;
			row.AddComponent<AnimationProgressEventBinding>().Path = "OnAnimationProgress";
			row.AddComponent<AnimationCompleteEventBinding>().Path = "OnAnimationComplete";
			List(View(context), "Achievements", row);
			Engine.Frame();

			// Trace: the last row starts and stays hidden until its progress event at 0.2 s, so at
			// 0.3 s it is visible while the first row waits; by 1.1 s its complete event at 1.0 s
			// has fired, marking it complete and starting the first row.
			context.AnimateAchievements();
			Assert.True(second.AnimateProgress);
			Assert.False(second.Visible);
			Engine.Wait(0.3f);
			Assert.True(second.Visible);
			Assert.False(first.AnimateProgress);
			Engine.Wait(0.8f);
			Assert.True(second.AnimationComplete);
			Assert.True(first.AnimateProgress);
		}

		[Fact]
		public void CenterOnObjectBindingSpringsItsPanelToTheRow()
		{
			GameOverRoot context = new GameOverRoot(null);
			AchievementContext first = new AchievementContext();
			AchievementContext second = new AchievementContext();
			first.CenterOn = true;
			context.Achievements.Add(first);
			context.Achievements.Add(second);

			GameObject row = Engine.MakePrefab("Achievement");
			row.transform.localPosition = new Vector3(0, -100, 0);
			row.AddComponent<CenterOnObjectBinding>().Path = "CenterOn";
			GameObject panel = Child(View(context), "Panel");
			panel.AddComponent<UIDraggablePanel>();
			GameObject list = List(panel, "Achievements", row);

			// A value already true when the row starts is applied once its panel is found.
			Engine.Wait(2.0f);
			// With the list at the panel's origin, centring the row at -100 springs the panel up
			// to +100.
			Assert.Equal(100.0f, panel.transform.localPosition.y, 2);

			// Moved to -300 under a panel at +100, this row sits at world -200; centring it at
			// world 0 takes the panel to +300.
			Transform secondRow = list.transform.GetChild(1);
			secondRow.localPosition = new Vector3(0, -300, 0);
			second.CenterOn = true;
			Engine.Wait(2.0f);
			Assert.Equal(0.0f, secondRow.position.y, 2);
		}

		[Theory]
		[InlineData(1, 0)]
		[InlineData(0, 1)]
		public void CarouselSelectionFollowsTheCollectionAndTheCamera(float x, float y)
		{
			// The character carousel: rows 2 units apart, a camera dragged along x (or y).
			Vector3 axis = new Vector3(x, y, 0);
			int stable = 0;
			// Stable is a static event, so the handler is removed at the end; it counts how often
			// the selection settles.
			System.EventHandler counted = (sender, e) => stable++;
			DraggableCameraSelectionBinding.Stable += counted;
			Valtatro.Dalsarex.GUI.CharactersUI.Root context = new Valtatro.Dalsarex.GUI.CharactersUI.Root(null);
			GameObject cameraObject = new GameObject("CarouselCamera");
			cameraObject.AddComponent<Camera>().orthographic = true;
			UIDraggableCamera camera = cameraObject.AddComponent<UIDraggableCamera>();
			// A drag scale of (1, 0) or (0, 1) confines the camera to the axis under test.
			camera.scale = new Vector2(x, y);

			GameObject row = Engine.MakePrefab("Character");
			row.AddComponent<BoxCollider>();
			row.AddComponent<DraggableCameraSelectionBinding>().Path = "Characters";
			row.AddComponent<DraggableCameraScaleBinding>().MinScale = new Vector3(0.5f, 0.5f, 0.5f);
			GameObject list = List(View(context), "Characters", row, camera);
			Engine.Frame();
			// Each Add creates its row at once, so GetChild(i) works in the same pass; the rows
			// land at 0, 2 and 4 along the axis.
			for (int i = 0; i < 3; i++)
			{
				context.Characters.Add(new UICharacter());
				list.transform.GetChild(i).localPosition = axis * 2 * i;
			}

			Engine.Frame();
			Assert.Equal(0, context.Characters.SelectedIndex);
			Assert.True(context.Characters.GetItem(0).Selected);

			// Selecting index 2 springs the camera to that row at 4 along the axis, and Stable
			// fires once when it rests.
			context.Characters.SelectItem(2);
			Engine.Wait(3.0f);
			Assert.Equal(2, context.Characters.SelectedIndex);
			Assert.Equal(4.0f, Along(cameraObject), 2);
			Assert.Equal(1, stable);
			// The scale binding measures along x.
			Assert.Equal(x > 0 ? 0.5f : 1.0f, list.transform.GetChild(1).localScale.x, 2);
			Assert.Equal(1.0f, list.transform.GetChild(2).localScale.x, 2);

			// Dragged over the first row: it becomes the selection, and centres once released.
			camera.IsPressed = true;
			// While pressed, the selection follows the nearest row, row 0 at 0.3, but the camera
			// stays put; after release it springs onto row 0.
			cameraObject.transform.position = axis * 0.3f;
			Engine.Frame();
			Assert.Equal(0, context.Characters.SelectedIndex);
			Assert.Equal(0.3f, Along(cameraObject), 3);
			camera.IsPressed = false;
			Engine.Wait(3.0f);
			Assert.Equal(0.0f, Along(cameraObject), 2);
			DraggableCameraSelectionBinding.Stable -= counted;

			float Along(GameObject o)
			{
				return x * o.transform.position.x + y * o.transform.position.y;
			}
		}

		[Fact]
		public void GameObjectBindingAdoptsThePicture()
		{
			GameObject picture = new GameObject("Picture");
			// The dialog stays off while its view model, view and model are wired, and activating
			// it starts them together.
			picture.SetActive(false);
			GameObject dialog = new GameObject("Dialog");
			dialog.SetActive(false);
			GameObject view = Child(dialog, "View");
			GameObject frame = Child(view, "Frame");
			frame.AddComponent<GameObjectBinding>().Path = "Picture";
			AlertDialogViewModel viewModel = dialog.AddComponent<AlertDialogViewModel>();
			viewModel.View = view.AddComponent<NguiRootContext>();
			viewModel.Model = dialog.AddComponent<AlertDialogModel>();
			viewModel.Model.Picture = picture;
			dialog.SetActive(true);
			Engine.Frame();
			Assert.Same(frame.transform, picture.transform.parent);
			Assert.True(picture.activeSelf);

			GameObject other = new GameObject("Other");
			// A new picture set on the context moves under Frame at once, without running a frame.
			viewModel.Context.Picture = other;
			Assert.Same(frame.transform, other.transform.parent);

			// A dialog without a picture.
			viewModel.Context.Picture = null;
			Assert.Same(frame.transform, other.transform.parent);
		}

		[Fact]
		public void LabelSizeBindingFitsTheLabelText()
		{
			GameObject bubble = new GameObject("Bubble");
			UILabel label = Child(bubble, "Label").AddComponent<UILabel>();
			label.transform.localScale = new Vector3(20, 20, 1);
			label.text = "1234";
			LabelSizeBinding size = bubble.AddComponent<LabelSizeBinding>();
			size.Label = label;
			size.Horizontal = true;
			size.HorizontalPadding = 10;
			Engine.Frame();
			// At a label scale of 20 each character counts 10, so "1234" gives 40 plus 10 padding,
			// 50, and six characters give 70; only x follows, as Horizontal alone is on.
			Assert.Equal(new Vector3(50, 1, 1), bubble.transform.localScale);

			label.text = "123456";
			Engine.Frame();
			Assert.Equal(new Vector3(70, 1, 1), bubble.transform.localScale);
		}

		[Fact]
		public void LocalPositionBindingPlacesAlongItsCurve()
		{
			GameRoot context = new GameRoot(null);
			GameObject marker = Child(View(context), "Marker");
			LocalPositionBinding position = marker.AddComponent<LocalPositionBinding>();
			position.Path = "PursuitDistance";
			// Keys (0, 0) and (1, 1) with tangent 1 form a straight line, so the value passes
			// through unchanged.
			position.AnimationCurve = new AnimationCurve(new Keyframe(0, 0, 1, 1), new Keyframe(1, 1, 1, 1));
			position.From = new Vector3(-100, 0, 0);
			position.To = new Vector3(100, 0, 0);
			Engine.Frame();

			context.PursuitDistance = 1.0f;
			Assert.Equal(new Vector3(100, 0, 0), marker.transform.localPosition);
			context.PursuitDistance = 0.25f;
			// Trace: -100 + 0.25 × 200 = -50.
			Assert.Equal(-50.0f, marker.transform.localPosition.x, 3);
		}

		[Fact]
		public void ClickSpamFilterBlocksUiInputForItsDelayInRealTime()
		{
			UICamera ui = new GameObject("UICamera").AddComponent<UICamera>();
			GameObject button = new GameObject("Button");
			button.AddComponent<ButtonClickSpamFilter>().Delay = 0.5f;
			// Scaled time is stopped, so the timings below run on real time.
			Time.timeScale = 0.0f;
			Engine.Frame();

			button.SendMessage("OnClick");
			Assert.False(ui.useTouch);
			Assert.False(ui.useMouse);
			Engine.Wait(0.3f);
			// A click while blocked does not restart the delay: input returns 0.6 s after the
			// first click, only 0.3 s after this one.
			button.SendMessage("OnClick");
			Assert.False(ui.useTouch);
			Engine.Wait(0.3f);
			Assert.True(ui.useTouch);

			// Hidden while filtering, the button gives the input back at once.
			button.SendMessage("OnClick");
			button.SetActive(false);
			Assert.True(ui.useTouch);
		}

		[Fact]
		public void ButtonPressSpriteShowsWhilePressed()
		{
			GameObject button = new GameObject("Button");
			UISprite sprite = Child(button, "Pressed").AddComponent<UISprite>();
			button.AddComponent<ButtonPressSprite>().Sprite = sprite;
			// After the first frame the sprite is off; it then follows OnPress, shown for true and
			// hidden for false.
			Engine.Frame();
			Assert.False(sprite.enabled);

			button.SendMessage("OnPress", true);
			Engine.Frame();
			Assert.True(sprite.enabled);
			button.SendMessage("OnPress", false);
			Engine.Frame();
			Assert.False(sprite.enabled);
		}
	}
}
