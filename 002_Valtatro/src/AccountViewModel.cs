/*
 * On Awake, wraps Model in a Root context, gives it to View, and links Model back to this view
 * model.
 */
using Valtatro.Dalsarex.GUI.AccountUI;

public class AccountViewModel : GUIViewModel
{
    public AccountModel Model;
    
    new void Awake()
    {
        context = new Root(Model);
        View.SetContext(context);
        Model.ViewModel = this;
    }

    public Root Context
    {
        get { return (Root)context; }
    }
}
