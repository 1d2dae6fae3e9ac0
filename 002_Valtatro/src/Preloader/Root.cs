/*
 * Bindable data context for the preloader screen: it holds the loading bar's scale as a Vector2
 * Property, which PreloaderModel rewrites every frame and the bound view reads.
 */
using EZData;
using UnityEngine;
namespace Preloader
{
    public class Root : Context
	{
		public IPreloaderModel Model;
		private readonly Property<Vector2> _privateLoadingBarScaleProperty = new Property<Vector2>();
		public Root(IPreloaderModel model)
		{
			this.Model = model;
		}
		public Property<Vector2> LoadingBarScaleProperty
		{
			get
			{
				return this._privateLoadingBarScaleProperty;
			}
		}
		public Vector2 LoadingBarScale
		{
			get
			{
				return this.LoadingBarScaleProperty.GetValue();
			}
			set
			{
				this.LoadingBarScaleProperty.SetValue(value);
			}
		}
	}
}
