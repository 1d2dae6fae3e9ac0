/*
 * On Awake, builds the preloader Root context, binds it to View and links Model back.
 */
using Preloader;
using UnityEngine;
public class PreloaderViewModel : MonoBehaviour
{
    public PreloaderModel Model;
	public NguiRootContext View;
    public Root context
    {
        get;
        private set;
    }
	private void Awake()
	{
		this.context = new Root(this.Model);
		this.View.SetContext(this.context);
		this.Model.ViewModel = this;
	}
}
