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
        public string FeedbackUrl = "http://feedback.example";
        public string StaticDataPath = "data";
        public float FadeLength = 0.5f;
    }
}
