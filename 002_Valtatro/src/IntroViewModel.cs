/*
 * Wraps the model in a Root context during Awake, binds it to the view, then links the model back.
 */
using UnityEngine;
using Intro;

public class IntroViewModel : MonoBehaviour
{
	public IntroModel Model;
    public NguiRootContext View;
    public Root context { get; private set; }

    // Use this for initialization
    void Awake()
    { 
		context = new Root(Model);
        View.SetContext(context);

		Model.ViewModel = this;
    }
}
