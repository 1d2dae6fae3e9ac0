/*
 * Picks the Unity quality level at startup and keeps it in step with the persisted settings. On
 * Awake it asks an AndroidDeviceDetector on the same GameObject for a level for this device. That
 * detection falls back to Medium when no device matches and to High when it throws. A stored Auto
 * setting is replaced by that recommendation. CurrentLevel reads and writes the integer Quality in
 * SettingsManager, and each real change applies the level through QualitySettings and raises
 * OnQualityLevelChanged. Lightmapping is enabled by comparing CurrentLevel with MinLightmapLevel.
 */
using AndroidDeviceDetection;
using UnityEngine;

namespace Quality
{
    /// <summary>
    /// Class to do auto-detecting of device quality.
    /// </summary>
    public class QualityManager : Singleton<QualityManager>
    {
        #region Devices

        public Level IPhone;
        public Level IPhone3G;
        public Level IPhone3GS;
        public Level IPhone4;
        public Level IPhone4S;
        public Level IPhone5;
        public Level IPhone5C;
        public Level IPhone5S;
        public Level IPhoneUnknown;
        public Level IPodTouch1Gen;
        public Level IPodTouch2Gen;
        public Level IPodTouch3Gen;
        public Level IPodTouch4Gen;
        public Level IPodTouch5Gen;
        public Level IPodTouchUnknown;
        public Level IPad1Gen;
        public Level IPad2Gen;
        public Level IPad3Gen;
        public Level IPad4Gen;
        public Level IPadMini1Gen;
        public Level IPadUnknown;

        #endregion

        #region Properties

        public Level CurrentLevel
        {
            get
            {
                // The level is stored as an int in the shared settings, so whatever integer is
                // saved there comes back as a Level, even one that GetQualityName reports as
                // Unknown.
                return (Level)SettingsManager.Instance.Settings.Quality;
            }
            set
            {
                // Assigning the level already in effect does nothing: there is no settings write,
                // no QualitySettings call and no event.
                if (CurrentLevel != value)
                {
                    SettingsManager.Instance.Settings.Quality = (int)value;
                    UpdateQuality();
                }
            }
        }

        public Level RecommendedLevel { get; private set; }

        public string CurrentLevelName
        {
            get
            {
                return GetQualityName(CurrentLevel);
            }
        }

        public Level DetectedQuality { get; private set; }

        public event QualityEventHandler OnQualityLevelChanged;

        public Level MinLightmapLevel;

        public bool LightmappingEnabled
        {
            get
            {
                // This relies on the enum's numeric order. For example, with MinLightmapLevel set
                // to Medium, High and VeryHigh enable lightmapping but Low does not.
                return CurrentLevel >= MinLightmapLevel;
            }
        }

        public int LightmapResolution
        {
            get
            {
                return CurrentLevel >= Level.VeryHigh ? 64 : 64;
            }
        }

        #endregion

        #region Message

        public void Awake()
        {
            // Detection runs on every Awake, so RecommendedLevel describes this device even when
            // the user has chosen a fixed level.
            RecommendedLevel = AutoDetectQuality();

            // When the stored level is Auto, the setter persists the recommendation and applies
            // it. The call below then applies it again, so listeners get two change events on this
            // path.
            if (CurrentLevel == Level.Auto)
                CurrentLevel = RecommendedLevel;

            // The stored level still has to be applied on startup, because the setter only acts
            // when the value changes.
            UpdateQuality();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Any value outside the six named cases, such as an out-of-range int read back from
        /// settings, maps to Unknown.
        /// </summary>
        public string GetQualityName(Level value)
        {
            switch (value)
            {
                case Level.Auto:
                    return "Auto";
                case Level.VeryLow:
                    return "Very Low";
                case Level.Low:
                    return "Low";
                case Level.Medium:
                    return "Medium";
                case Level.High:
                    return "High";
                case Level.VeryHigh:
                    return "Very High";
                default:
                    return "Unknown";
            }
        }

        private void UpdateQuality()
        {
            SetQuality(CurrentLevel);
            // An event with no subscribers is null, so it is raised only when someone has
            // subscribed.
            if (OnQualityLevelChanged != null)
                OnQualityLevelChanged();
        }

        private Level AutoDetectQuality()
        {
            // Any exception thrown during Android detection gives High, whereas a detector that
            // finds no match gives Medium.
            try
            {
                return DetectQualityOnAndroid();
            }
            catch (System.Exception)
            {
                return Level.High;
            }
        }

        void DisplaySystemInfo()
        {
            Debug.Log("SystemInfo: deviceModel = " + SystemInfo.deviceModel +
                ", deviceName = " + SystemInfo.deviceName +
                ", deviceType = " + SystemInfo.deviceType +
                ", deviceUniqueIdentifier = " + SystemInfo.deviceUniqueIdentifier +
                ", graphicsDeviceID = " + SystemInfo.graphicsDeviceID +
                ", graphicsDeviceName = " + SystemInfo.graphicsDeviceName +
                ", graphicsDeviceVendor = " + SystemInfo.graphicsDeviceVendor +
                ", graphicsDeviceVendorID = " + SystemInfo.graphicsDeviceVendorID +
                ", graphicsDeviceVersion = " + SystemInfo.graphicsDeviceVersion +
                ", graphicsMemorySize = " + SystemInfo.graphicsMemorySize +
                ", graphicsPixelFillrate = " + SystemInfo.graphicsPixelFillrate +
                ", graphicsShaderLevel = " + SystemInfo.graphicsShaderLevel +
                ", operatingSystem = " + SystemInfo.operatingSystem +
                ", processorCount = " + SystemInfo.processorCount +
                ", processorType = " + SystemInfo.processorType +
                ", supportedRenderTargetCount = " + SystemInfo.supportedRenderTargetCount +
                ", supports3DTextures = " + SystemInfo.supports3DTextures +
                ", supportsAccelerometer = " + SystemInfo.supportsAccelerometer +
                ", supportsComputeShaders = " + SystemInfo.supportsComputeShaders +
                ", supportsGyroscope = " + SystemInfo.supportsGyroscope +
                ", supportsImageEffects = " + SystemInfo.supportsImageEffects +
                ", supportsInstancing = " + SystemInfo.supportsInstancing +
                ", supportsLocationService = " + SystemInfo.supportsLocationService +
                ", supportsRenderTextures = " + SystemInfo.supportsRenderTextures +
                ", supportsShadows = " + SystemInfo.supportsShadows +
                ", supportsVertexPrograms = " + SystemInfo.supportsVertexPrograms +
                ", supportsVibration = " + SystemInfo.supportsVibration +
                ", systemMemorySize = " + SystemInfo.systemMemorySize);
        }

        private Level DetectQualityOnAndroid()
        {
            AndroidDeviceDetector detector = GetComponent<AndroidDeviceDetector>();
            AndroidDevice device = detector.Detect();

            // A null device means the detector did not recognise this hardware.
            if (device != null)
                return device.Level;

            return Level.Medium;
        }

        private void SetQuality(Level level)
        {
            // The enum's numeric value is used as the index into the project's quality level list,
            // so the enum order must match that list.
            QualitySettings.SetQualityLevel((int)level);
        }

        #endregion
    }
}
