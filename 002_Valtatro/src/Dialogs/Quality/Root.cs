/*
 * Data context for the quality dialog. It holds fifteen bool flags in three groups of five quality
 * levels (selected, recommended, available) plus a Processing flag, each stored in a readonly
 * EZData Property<bool>. Each bool accessor reads and writes through its Property, and the
 * matching Property accessor hands out that same object to code that binds to it. The Select
 * methods do not touch these flags; they write a level into the dialog model's SelectedLevel,
 * reaching the model by casting Model to QualityDialogModel.
 */
using EZData;

namespace Dialogs.Quality
{
    using Alert;

    public class Root : Alert.Root
    {

        /// <summary>
        /// The model goes to Alert.Root, and the Select methods later read it back through Model.
        /// </summary>
        public Root(AlertDialogModel model) : base(model)
        {

        }

        /// <summary>
        /// The field is readonly, so the Property instance never changes and anything holding it
        /// stays attached for as long as this Root exists.
        /// </summary>
        private readonly Property<bool> _privateVeryLowSelectedProperty = new Property<bool>();

        public Property<bool> VeryLowSelectedProperty
        {
            get { return _privateVeryLowSelectedProperty; }
        }

        /// <summary>
        /// The bool wrapper keeps no state of its own: its getter and setter pass straight to the
        /// Property, so setting VeryLowSelected does the same as calling SetValue on
        /// VeryLowSelectedProperty.
        /// </summary>
        public bool VeryLowSelected
        {
            get { return VeryLowSelectedProperty.GetValue(); }
            set{ VeryLowSelectedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateLowSelectedProperty = new Property<bool>();

        public Property<bool> LowSelectedProperty
        {
            get { return _privateLowSelectedProperty; }
        }

        public bool LowSelected
        {
            get { return LowSelectedProperty.GetValue(); }
            set{ LowSelectedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateMediumSelectedProperty = new Property<bool>();

        public Property<bool> MediumSelectedProperty
        {
            get { return _privateMediumSelectedProperty; }
        }

        public bool MediumSelected
        {
            get { return MediumSelectedProperty.GetValue(); }
            set{ MediumSelectedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateHighSelectedProperty = new Property<bool>();

        public Property<bool> HighSelectedProperty
        {
            get { return _privateHighSelectedProperty; }
        }

        public bool HighSelected
        {
            get { return HighSelectedProperty.GetValue(); }
            set{ HighSelectedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateVeryHighSelectedProperty = new Property<bool>();

        public Property<bool> VeryHighSelectedProperty
        {
            get { return _privateVeryHighSelectedProperty; }
        }

        public bool VeryHighSelected
        {
            get { return VeryHighSelectedProperty.GetValue(); }
            set{ VeryHighSelectedProperty.SetValue(value); }
        }


        /// <summary>
        /// The recommended flags follow the same pattern, one Property per level. Nothing in this
        /// class assigns them, so their values come from whoever holds this context.
        /// </summary>
        private readonly Property<bool> _privateVeryLowRecommendedProperty = new Property<bool>();

        public Property<bool> VeryLowRecommendedProperty
        {
            get { return _privateVeryLowRecommendedProperty; }
        }

        public bool VeryLowRecommended
        {
            get { return VeryLowRecommendedProperty.GetValue(); }
            set{ VeryLowRecommendedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateLowRecommendedProperty = new Property<bool>();

        public Property<bool> LowRecommendedProperty
        {
            get { return _privateLowRecommendedProperty; }
        }

        public bool LowRecommended
        {
            get { return LowRecommendedProperty.GetValue(); }
            set{ LowRecommendedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateMediumRecommendedProperty = new Property<bool>();

        public Property<bool> MediumRecommendedProperty
        {
            get { return _privateMediumRecommendedProperty; }
        }

        public bool MediumRecommended
        {
            get { return MediumRecommendedProperty.GetValue(); }
            set{ MediumRecommendedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateHighRecommendedProperty = new Property<bool>();

        public Property<bool> HighRecommendedProperty
        {
            get { return _privateHighRecommendedProperty; }
        }

        public bool HighRecommended
        {
            get { return HighRecommendedProperty.GetValue(); }
            set{ HighRecommendedProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateVeryHighRecommendedProperty = new Property<bool>();

        public Property<bool> VeryHighRecommendedProperty
        {
            get { return _privateVeryHighRecommendedProperty; }
        }

        public bool VeryHighRecommended
        {
            get { return VeryHighRecommendedProperty.GetValue(); }
            set{ VeryHighRecommendedProperty.SetValue(value); }
        }


        /// <summary>
        /// The available flags are not linked to the Select methods below. For example, SelectHigh
        /// sets the model's level whether HighAvailable is true or false.
        /// </summary>
        private readonly Property<bool> _privateVeryLowAvailableProperty = new Property<bool>();

        public Property<bool> VeryLowAvailableProperty
        {
            get { return _privateVeryLowAvailableProperty; }
        }

        public bool VeryLowAvailable
        {
            get { return VeryLowAvailableProperty.GetValue(); }
            set{ VeryLowAvailableProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateLowAvailableProperty = new Property<bool>();

        public Property<bool> LowAvailableProperty
        {
            get { return _privateLowAvailableProperty; }
        }

        public bool LowAvailable
        {
            get { return LowAvailableProperty.GetValue(); }
            set{ LowAvailableProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateMediumAvailableProperty = new Property<bool>();

        public Property<bool> MediumAvailableProperty
        {
            get { return _privateMediumAvailableProperty; }
        }

        public bool MediumAvailable
        {
            get { return MediumAvailableProperty.GetValue(); }
            set{ MediumAvailableProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateHighAvailableProperty = new Property<bool>();

        public Property<bool> HighAvailableProperty
        {
            get { return _privateHighAvailableProperty; }
        }

        public bool HighAvailable
        {
            get { return HighAvailableProperty.GetValue(); }
            set{ HighAvailableProperty.SetValue(value); }
        }

        private readonly Property<bool> _privateVeryHighAvailableProperty = new Property<bool>();

        public Property<bool> VeryHighAvailableProperty
        {
            get { return _privateVeryHighAvailableProperty; }
        }

        public bool VeryHighAvailable
        {
            get { return VeryHighAvailableProperty.GetValue(); }
            set{ VeryHighAvailableProperty.SetValue(value); }
        }

        /// <summary>
        /// Processing is a separate flag with the same Property-backed pattern, and no method here
        /// reads it before changing the selected level.
        /// </summary>
        private readonly Property<bool> _privateProcessingProperty = new Property<bool>();

        public Property<bool> ProcessingProperty
        {
            get { return _privateProcessingProperty; }
        }

        public bool Processing
        {
            get { return ProcessingProperty.GetValue(); }
            set{ ProcessingProperty.SetValue(value); }
        }


        /// <summary>
        /// The as cast yields null when Model is not a QualityDialogModel, and each Select method
        /// then throws on the null dereference, so this Root requires a QualityDialogModel.
        /// </summary>
        private QualityDialogModel QualityModel
        {
            get { return Model as QualityDialogModel; }
        }

        public void SelectVeryLow()
        {
            // global:: is required here because, inside namespace Dialogs.Quality, the bare name
            // Quality resolves to the enclosing Dialogs.Quality namespace rather than the
            // top-level Quality type.
            QualityModel.SelectedLevel = global::Quality.Level.VeryLow;
        }

        public void SelectLow()
        {
            QualityModel.SelectedLevel = global::Quality.Level.Low;
        }

        public void SelectMedium()
        {
            QualityModel.SelectedLevel = global::Quality.Level.Medium;
        }

        public void SelectHigh()
        {
            QualityModel.SelectedLevel = global::Quality.Level.High;
        }

        public void SelectVeryHigh()
        {
            QualityModel.SelectedLevel = global::Quality.Level.VeryHigh;
        }
    }
}
