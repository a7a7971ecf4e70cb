/*
 * Caps the frame rate and lowers the fullscreen resolution at startup, and lets callers change the
 * frame rate later. Start picks a rate that divides the monitor refresh rate, sets the fixed
 * physics step to the target, and stores a reduced resolution in width and height.
 * ApplyTargetFrameRate reuses those stored sizes, so it relies on Start having run first.
 */
using System;
using UnityEngine;

namespace Lorvezo.Performance
{
    public class FrameAndResolutionLimiter : MonoBehaviour
    {
        public int targetFrameRate = 30;
        public int targetHeight = 1080;

		[UnityEngine.HideInInspector]
		public int width;
        [UnityEngine.HideInInspector]
        public int height;

        [UnityEngine.SerializeField]
        private bool modifyMaximumParticleDeltaTime = false; // May or may not be useful for certain combinations of Unity/PP/VFX Graph.

		void Start()
		{
		    // vSync has to be off for Application.targetFrameRate to take effect.
		    QualitySettings.vSyncCount = 0;
		    // With a 144 Hz screen and a target of 30, 144/30 is 4 and 144/4 gives 36 FPS.
		    Application.targetFrameRate = Screen.currentResolution.refreshRate / Math.Max(1, Screen.currentResolution.refreshRate / targetFrameRate); // Needed to correctly set targetFrameRate, e.g. to 30 on a 60 Hz screen.
		    Time.fixedDeltaTime = 1.0f / targetFrameRate;
			Debug.Log(string.Format("FixedDeltaTime is now {0}.", Time.fixedDeltaTime));
			if (modifyMaximumParticleDeltaTime)
			{
			    Time.maximumParticleDeltaTime = 1.0f / targetFrameRate;
				Debug.Log(string.Format("MaximumParticleDeltaTime is now {0}.", Time.fixedDeltaTime));
			}

			// Find appropriate low resolution up to target height.
			int divisor = 1;
			int foundDivisor = 1;
			// The largest divisor that splits both dimensions evenly while height stays at or
			// above targetHeight wins. For 3840x2160 with a target of 1080, it tries 1 and 2,
			// stops at 3, and yields 1920x1080.
			while (Screen.height / divisor >= targetHeight)
			{
				if (Screen.height % divisor == 0 && Screen.width % divisor == 0)
				{
					foundDivisor = divisor;
				}

				++divisor;
			}

			// Apply low resolution.
			width = Screen.width / foundDivisor;
			height = Screen.height / foundDivisor;
			Screen.SetResolution(width, height, true, targetFrameRate);
			Debug.Log(string.Format("Requesting screen of {0}x{1} at {2} FPS.", width, height, targetFrameRate));
		}

        public void ApplyTargetFrameRate(int value)
        {
            targetFrameRate = value;
            // The applied rate is rounded to a divisor of the refresh rate, so it can differ from
            // the request and this block can run again even for an unchanged value.
            if (Application.targetFrameRate != targetFrameRate)
            {
				QualitySettings.vSyncCount = 0;
				Application.targetFrameRate = Screen.currentResolution.refreshRate / Math.Max(1, Screen.currentResolution.refreshRate / targetFrameRate); // Needed to correctly set targetFrameRate, e.g. to 30 on a 60 Hz screen.
				Time.fixedDeltaTime = 1.0f / targetFrameRate;
				Debug.Log(string.Format("FixedDeltaTime is now {0}.", Time.fixedDeltaTime));
				if (modifyMaximumParticleDeltaTime)
				{
					Time.maximumParticleDeltaTime = 1.0f / targetFrameRate;
					Debug.Log(string.Format("MaximumParticleDeltaTime is now {0}.", Time.fixedDeltaTime));
				}

				Screen.SetResolution(width, height, true, targetFrameRate);
				Debug.Log(string.Format("Requesting screen of {0}x{1} at {2} FPS.", width, height, targetFrameRate));
			}
        }
    }
}
