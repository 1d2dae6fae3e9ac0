namespace Valtatro.Dalsarex.GUI.DevUI
{
    /// <summary>
    /// Binding root for the developer screen; each button handler passes straight to the model.
    /// </summary>
    public class Root : GUIRoot
    {
        private IDevModel model;

        public Root(IDevModel model)
        {
            this.model = model;
        }

        public void Back()
        {
            model.Back();
        }

        public void ResetStats()
        {
            model.ResetStats();
        }

        public void ResetAchievements()
        {
            model.ResetAchievements();
        }

        public void ResetPasses()
        {
            model.ResetPasses();
        }
    }
}
