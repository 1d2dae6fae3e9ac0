/*
 * On Awake, tags itself with the Achievements GUI state, wraps Model in a Root context for View,
 * and links Model back to this view model.
 */
using Valtatro.Dalsarex.GUI.AchievementsUI;
using UnityEngine;

public class AchievementsViewModel : GUIViewModel
{
    public AchievementsModel Model;

    new void Awake()
    {
        state = GUIController.GUIState.Achievements;
        context = new Root(Model);
        View.SetContext(context);
        Model.ViewModel = this;
    }

    public Root Context
    {
        get { return (Root)context; }
    }
}
