using UnityEngine;

namespace App.Data
{
    public class Config
    {
        public float LoadingTimeout;
        public float VRHSWLoadingTimeout = 7;
        public float VoiceVolume = 1;
        public float MusicVolume = 0.4f;
        public float UIVolume = 0.5f;
        public OVRSwitcher.OVRMode OVRMode;
        public bool EduMode;
        /// <summary>
        /// Placeholder sheet id; static data loading depends on the real value.
        /// </summary>
        public string StaticDataSheetID = "YOUR_STATIC_DATA_SHEET_ID";
        /// <summary>
        /// Address of the sheets service that GSLoader reads the sheets from.
        /// </summary>
        public string SheetsServiceUrl = "http://127.0.0.1:8090/";
        public string FeedbackUrl = "http://feedback.example";
        public string StaticDataPath = "data";
        public float FadeLength = 0.5f;
        /// <summary>
        /// After the headset wait the launch waits LoadingFadeTime / LoadingPointHideTimeMultiplier
        /// seconds (0.5 s).
        /// </summary>
        public float LoadingFadeTime = 2;
        public float LoadingPointHideTimeMultiplier = 4;
    }
}
