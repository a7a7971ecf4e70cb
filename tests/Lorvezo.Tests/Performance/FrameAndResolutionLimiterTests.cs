/*
 * Checks that FrameAndResolutionLimiter, once started, sets the frame rate to a whole fraction of
 * the monitor's refresh rate and shrinks the render size to its targets, while smaller screens
 * keep theirs. StartOn fakes the monitor resolution before adding the component, then runs one
 * frame so the component's start-up code applies the settings.
 */
using Lorvezo.Performance;
using UnityEngine;
using Xunit;

namespace Lorvezo.Tests.Performance
{
    public class FrameAndResolutionLimiterTests : EngineTest
    {
        private static FrameAndResolutionLimiter StartOn(Resolution monitor, bool modifyMaximumParticleDeltaTime = false)
        {
            Screen.currentResolution = monitor;
            var limiter = new GameObject("Limiter").AddComponent<FrameAndResolutionLimiter>();
            Serialized.Set(limiter, "modifyMaximumParticleDeltaTime", modifyMaximumParticleDeltaTime);
            EngineLoop.Frame();
            return limiter;
        }

        [Fact]
        public void StartHalvesA60HzScreenTo30FramesAndAskForTheTargetHeight()
        {
            // A 60 Hz screen halves to 30 fps with vsync off and a fixed step of 1/30; the
            // particle step stays at 0.03 because modifying it is off; 3840x2160 drops to
            // 1920x1080.
            var limiter = StartOn(new Resolution { width = 3840, height = 2160, refreshRate = 60 });

            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(30, Application.targetFrameRate);
            Assert.Equal(1f / 30, Time.fixedDeltaTime);
            Assert.Equal(0.03f, Time.maximumParticleDeltaTime);
            Assert.Equal((1920, 1080), (limiter.width, limiter.height));
            Assert.Equal((1920, 1080), (Screen.width, Screen.height));
        }

        [Fact]
        public void RatesSnapToAFractionOfTheRefreshRate()
        {
            var limiter = StartOn(new Resolution { width = 1920, height = 1080, refreshRate = 60 }, true);
            Assert.Equal(1f / 30, Time.maximumParticleDeltaTime);

            // 40 is not a fraction of 60, so the frame cap snaps to 60 while the fixed step keeps
            // the requested 1/40.
            limiter.ApplyTargetFrameRate(40);
            Assert.Equal(60, Application.targetFrameRate);
            Assert.Equal(1f / 40, Time.fixedDeltaTime);

            // 20 is 60/3, so it is used as is, and with the particle option on it also sets the
            // particle step to 1/20.
            limiter.ApplyTargetFrameRate(20);
            Assert.Equal(20, Application.targetFrameRate);
            Assert.Equal(1f / 20, Time.maximumParticleDeltaTime);
        }

        [Fact]
        public void AScreenBelowTheTargetsKeepsItsSizeAndRefreshRate()
        {
            // A 24 Hz 1280x720 screen is below both targets, so neither is lowered.
            var limiter = StartOn(new Resolution { width = 1280, height = 720, refreshRate = 24 });

            Assert.Equal(24, Application.targetFrameRate);
            Assert.Equal((1280, 720), (limiter.width, limiter.height));
        }
    }
}
