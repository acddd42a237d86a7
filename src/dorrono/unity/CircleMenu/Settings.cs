/*
 * Plain settings holder with public fields for display, scaling speed, quality and error-message
 * options; it gives no defaults, so unset fields stay zero or false.
 */
using UnityEngine;

namespace dorrono.unity.CircleMenu
{
    public class Settings
    {
        public bool ShowArStatus;
        public bool ShowLiveBuilding;
        public float NextYieldDelta;

        public float ScalingSpeed;
        public float ScalingSpeed2;

        public int QualityLevel;
        public int TextureQuality;
        public int Antialiasing;
        public int VSync;
        public float ShadowDistance;
        public bool MultiShadow;

        public bool ShowExceptionsInMsgBox;
    }
}
