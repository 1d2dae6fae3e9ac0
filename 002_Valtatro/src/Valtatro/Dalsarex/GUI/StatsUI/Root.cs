/*
 * Binds the stats screen. Root keeps the model for Back and a collection of StatContext rows,
 * which StatsModel clears and refills. Each row exposes its name, value and units as EZData
 * properties with plain accessors over them.
 */
using EZData;

namespace Valtatro.Dalsarex.GUI.StatsUI
{
    /// <summary>
    /// Binding root for the stats screen: one row per stat, and Back.
    /// </summary>
    public class Root : GUIRoot
    {
        private IStatsModel model;

        public Root(IStatsModel model)
        {
            this.model = model;
        }

        public Collection<StatContext> Stats
        {
            get { return _privateStats; }
        }
        /// <summary>
        /// Readonly, so StatsModel clears and refills this one Collection instead of replacing it,
        /// and the view's binding stays valid.
        /// </summary>
        private readonly Collection<StatContext> _privateStats = new Collection<StatContext>(false);

        public void Back()
        {
            model.Back();
        }
    }

    /// <summary>
    /// One stat row: its name, the player's value and its units.
    /// </summary>
    public class StatContext : Context
    {
        public Property<string> NameProperty
        {
            get { return _privateNameProperty; }
        }
        private readonly Property<string> _privateNameProperty = new Property<string>();

        public string Name
        {
            get { return NameProperty.GetValue(); }
            set { NameProperty.SetValue(value); }
        }

        public Property<double> ValueProperty
        {
            get { return _privateValueProperty; }
        }
        /// <summary>
        /// A double, so whole counts and fractional stats share one row type; StatsModel writes 0
        /// when the player has no record.
        /// </summary>
        private readonly Property<double> _privateValueProperty = new Property<double>();

        public double Value
        {
            get { return ValueProperty.GetValue(); }
            set { ValueProperty.SetValue(value); }
        }

        public Property<string> UnitsProperty
        {
            get { return _privateUnitsProperty; }
        }
        private readonly Property<string> _privateUnitsProperty = new Property<string>();

        public string Units
        {
            get { return UnitsProperty.GetValue(); }
            set { UnitsProperty.SetValue(value); }
        }
    }
}
