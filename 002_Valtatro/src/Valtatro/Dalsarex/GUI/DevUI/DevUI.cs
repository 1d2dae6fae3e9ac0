using UnityEngine;

public interface IDevModel : IGUIModel
{
    void ResetStats();
    void ResetAchievements();
    void ResetPasses();
}

public class DevViewModel : GUIViewModel
{
    public Valtatro.Dalsarex.GUI.DevUI.DevModel Model;

    void Awake()
    {
        state = GUIController.GUIState.Dev;
        context = new Valtatro.Dalsarex.GUI.DevUI.Root(Model);
        View.SetContext(context);
        Model.ViewModel = this;
    }
}

namespace Valtatro.Dalsarex.GUI.DevUI
{
    /// <summary>
    /// The developer screen: each command clears one part of the player's save.
    /// </summary>
    public class DevModel : GUIModel, IDevModel
    {
        public DevViewModel ViewModel { get; set; }

        void Start()
        {
            Singleton<GUIController>.Instance.OnStateChanged += OnGUIStateChanged;
            ViewModel.UpdateVisibility();
        }

        /// <summary>
        /// The stats' reset is saved here; the achievements' and passes' resets save themselves.
        /// </summary>
        public void ResetStats()
        {
            Singleton<StatManager>.Instance.ResetPlayerStats();
            Singleton<StatManager>.Instance.SavePlayerStats();
        }

        public void ResetAchievements()
        {
            Singleton<AchievementManager>.Instance.ResetPlayerAchievements();
        }

        public void ResetPasses()
        {
            Singleton<Leaderboards.LeaderboardManager>.Instance.ResetPlayerPasses();
        }

        void OnGUIStateChanged(GUIController controller)
        {
            ViewModel.UpdateVisibility();
        }
    }
}
