using UnityEngine;

/// <summary>
/// The project's start: one builder per scene, creating the objects the scenes held in the editor
/// (names, components and serialized fields), registered with the engine under the scene's name.
/// Art is blank: empty clips, meshes and materials.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The build settings: Preloader is the first scene.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("Preloader", Preloader);
		Engine.RegisterScene("Intro", Intro);
		Engine.RegisterScene("Game", Game);
	}

	static GameObject Object(string name, Transform parent = null)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		return go;
	}

	static NguiRootContext View(string name, Transform parent)
	{
		return Object(name, parent).AddComponent<NguiRootContext>();
	}

	public static void Preloader()
	{
		Object("SaveManager").AddComponent<SaveManager>();
		Object("SettingsManager").AddComponent<SettingsManager>();

		GameObject preloader = Object("Preloader");
		PreloaderViewModel viewModel = preloader.AddComponent<PreloaderViewModel>();
		viewModel.Model = preloader.AddComponent<PreloaderModel>();
		viewModel.View = View("PreloaderView", preloader.transform);
	}

	public static void Intro()
	{
		GameObject music = Object("IntroMusic");
		music.AddComponent<AudioSource>().clip = AudioClip.Create("IntroMusic", 30.0f);
		music.AddComponent<IntroMusicController>();

		GameObject intro = Object("Intro");
		IntroViewModel viewModel = intro.AddComponent<IntroViewModel>();
		viewModel.Model = intro.AddComponent<IntroModel>();
		viewModel.Model.LoadGameTime = 10.0f;
		viewModel.View = View("IntroView", intro.transform);
	}
}
