/*
 * On Awake, marks the GUI paused, wraps Model in a Root context, binds it to View, and links Model
 * back.
 */
using Valtatro.Dalsarex.GUI.PausedUI;

public class PausedViewModel : GUIViewModel
{
    public Valtatro.Dalsarex.GUI.PausedUI.PausedModel Model;

    public PausedViewModel()
    {
        
    }

    public Valtatro.Dalsarex.GUI.PausedUI.Root Context
    {
        get { return (Valtatro.Dalsarex.GUI.PausedUI.Root) context; }
    }

    void Awake()
    {
        state = GUIController.GUIState.Paused;
        // Model must be assigned beforehand, since Root keeps it for every button call.
        context = new Valtatro.Dalsarex.GUI.PausedUI.Root(Model);
        View.SetContext(context);
        Model.ViewModel = this;
    }
}
