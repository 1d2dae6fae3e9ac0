/*
 * Bindable state for one level pip in a power-up's level row. Active marks a level already
 * reached, and Animate flags the current level right after it changed. PowerUpsModel rebuilds
 * these on each refresh.
 */
using EZData;
namespace Valtatro.Dalsarex.GUI.PowerUpsUI
{
    public class PowerUpLevelModel : Context
	{
		private readonly Property<bool> _privateActiveProperty = new Property<bool>();
		private readonly Property<bool> _privateAnimateProperty = new Property<bool>();
		public Property<bool> ActiveProperty
		{
			get
			{
				return this._privateActiveProperty;
			}
		}
		public bool Active
		{
			get
			{
				return this.ActiveProperty.GetValue();
			}
			set
			{
				this.ActiveProperty.SetValue(value);
			}
		}
		public Property<bool> AnimateProperty
		{
			get
			{
				return this._privateAnimateProperty;
			}
		}
		public bool Animate
		{
			get
			{
				return this.AnimateProperty.GetValue();
			}
			set
			{
				this.AnimateProperty.SetValue(value);
			}
		}
	}
}
