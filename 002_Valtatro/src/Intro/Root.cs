/*
 * Bindable data context for the intro screen. It holds three EZData properties: whether the intro
 * is starting, whether loading is under way, and the loading bar's scale. It also has two
 * view-callable actions that forward to the intro model, which writes these values every frame.
 */
using System.Linq;
using EZData;
using UnityEngine;

namespace Intro
{
	public class Root : Context
	{
		private readonly Property<bool> _privateStartingProperty = new Property<bool>();
		private readonly Property<bool> _privateLoadingProperty = new Property<bool>();
		private readonly Property<Vector2> _privateLoadingBarScaleProperty = new Property<Vector2>();

		public Root(IIntroModel model)
		{
			Model = model;
		}

		public IIntroModel Model;

		public Property<bool> StartingProperty { get { return _privateStartingProperty; } }

		public bool Starting
		{
			get { return StartingProperty.GetValue(); }
			set { StartingProperty.SetValue(value); }
		}

		public Property<bool> LoadingProperty { get { return _privateLoadingProperty; } }

		public bool Loading
		{
			get { return LoadingProperty.GetValue(); }
			set { LoadingProperty.SetValue(value); }
		}

		public Property<Vector2> LoadingBarScaleProperty { get { return _privateLoadingBarScaleProperty; } }

		/// <summary>
		/// X is the bar's fill fraction, kept between 0 and 1 by IntroModel, and Y is always set to
		/// 1.
		/// </summary>
		public Vector2 LoadingBarScale
		{
			get { return LoadingBarScaleProperty.GetValue(); }
			set { LoadingBarScaleProperty.SetValue(value); }
		}

		public void Load ()
		{
			Model.LoadGame();
		}

		public void Skip()
		{
			Model.Skip();
		}
	}
}
