/*
 * Drives the host's map scene with the "Env" profile through text commands passed to Do, such as
 * keys, waits, slider moves, clicks and console lines, then reads the scene directly to check the
 * results. The tests cover the day clock and its change-time window, rain and fog, the water's
 * colour, splash, ripple and bubble effects, the performance walk with its capture files, the FPS
 * overlay, and graphics settings carried from the menu into the map. Each test starts its own
 * session, so no state passes between them; the settings test first goes through the menu with
 * Start before entering the map.
 */
using System.IO;
using System.Linq;
using GameHost;
using Obvious.Soap;
using UFS3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The day clock, weather and water look, water effects and the performance walk in the host's map scene.</summary>
    public class EnvironmentTests : TestGame
    {
        /// <summary>
        /// Hierarchy path of the change-time window; the tests add child names such as /Time,
        /// /TimeSlider, /Apply and /Cancel to it.
        /// </summary>
        const string Window = "Map/HUD/ChangeDayTime/ChangeDayTimeWindow";

        /// <summary>
        /// Commands.Find gives null for a missing path, as the window test relies on, so Text on an
        /// absent element throws rather than returning an empty string.
        /// </summary>
        static string Text(string path) => Commands.Find(path).GetComponent<TMPro.TMP_Text>().text;
        static Light Sun => Commands.Find("Map/Environment/Sun").GetComponent<Light>();
        static float DayTime => ProjectAssets.Get<FloatVariable>("dayTime").Value;

        void StartInMap() => StartWithSetInMap(profile: "Env");

        [Fact]
        public void TheClockMovesTheTextAndSun_CountsDays_TheTWindowSetsTheTime()
        {
            // A fresh session starts at noon on day 1.
            StartInMap();
            Assert.Equal("12:00", Text("Map/HUD/Clock"));
            Assert.Equal("Day 1", Text("Map/HUD/Day"));
            float noon = Sun.intensity;
            // Sixty seconds of waiting moves the clock 61 minutes (12:00 to 13:01), and once past
            // noon the sun's intensity falls.
            Do("wait 60");
            Assert.Equal("13:01", Text("Map/HUD/Clock"));
            Assert.True(Sun.intensity < noon);

            Do("key T");
            Assert.Contains(Window + " [window open]", Show());
            Assert.Equal("13:01", Text(Window + "/Time"));
            // The clock does not run while the window is open: it still reads 13:01 after five
            // seconds.
            Do("wait 5");
            Assert.Equal("13:01", Text("Map/HUD/Clock"));
            // A slider at 0.99 of a day is 0.99 × 1440 = 1425.6 minutes, shown truncated as 23:45.
            // Apply closes the window, and the sun's forward vector then points upward, below the
            // horizon.
            Do($"slide {Window}/TimeSlider 0.99", "click " + Window + "/Apply");
            Assert.Equal("23:45", Text("Map/HUD/Clock"));
            Assert.Null(Commands.Find(Window));
            Assert.True(Sun.transform.forward.y > 0f);

            // Twenty seconds past 23:45 crosses midnight: the counter goes to Day 2, and the HUD
            // clock writes the hour with a single digit.
            Do("wait 20");
            Assert.Equal("Day 2", Text("Map/HUD/Day"));
            Assert.StartsWith("0:0", Text("Map/HUD/Clock"));
        }

        [Fact]
        public void AFullDayOnTheSliderIsMidnight_CancelKeepsTheTime()
        {
            StartInMap();
            // A slider at 1 is a full day, which the window shows as 00:00, not 24:00.
            Do("key T", $"slide {Window}/TimeSlider 1");
            Assert.Equal("00:00", Text(Window + "/Time"));
            Do("click " + Window + "/Cancel");
            // Cancel closes the window without applying, so the clock is still just past noon.
            Assert.StartsWith("12:0", Text("Map/HUD/Clock"));
            // Applying a full day sets midnight of the same day, so the day stays 1; one second
            // later the HUD reads 0:01 without a leading zero, unlike the window's 00:00.
            Do("key T", $"slide {Window}/TimeSlider 1", "click " + Window + "/Apply", "wait 1");
            Assert.Equal("Day 1", Text("Map/HUD/Day"));
            Assert.Equal("0:01", Text("Map/HUD/Clock"));
        }

        /// <summary>
        /// Mean free path of the HDRP Fog override in the global volume's shared profile, or 0 when
        /// the profile has no Fog; a shorter path means denser fog.
        /// </summary>
        static float Fog => Commands.Find("Map/Environment/GlobalVolume").GetComponent<UnityEngine.Rendering.Volume>().sharedProfile
            .TryGet(out UnityEngine.Rendering.HighDefinition.Fog fog) ? fog.meanFreePath.value : 0f;

        [Fact]
        public void RainWeatherStartsTheRainAndThickensTheFog_TheWaterFollowsTheHour()
        {
            StartInMap();
            var rain = Commands.Find("Map/Environment/Rain").GetComponent<ParticleSystem>();
            var water = GameWater.Instance.WaterSurface;
            Assert.False(rain.isPlaying);
            float clear = Fog;
            Color noon = water.scatteringColor;

            // Weather 2 starts the rain particles and shortens the fog path by more than 50 m;
            // weather 1 stops the rain.
            Do("set weather 2");
            Assert.True(rain.isPlaying);
            Assert.True(Fog < clear - 50f);
            Assert.Contains("Map/Environment/Rain [particles playing]", Show());
            Do("set weather 1");
            Assert.False(rain.isPlaying);

            // At midnight the green channel of the water's scattering colour drops by more than
            // 0.2 from noon, and the fog is denser than in clear noon weather.
            Do("set dayTime 0", "wait 0.1");
            Assert.True(water.scatteringColor.g < noon.g - 0.2f);
            Assert.True(Fog < clear);
        }

        /// <summary>
        /// Only objects active in the hierarchy count, so deactivated effects are ignored; names
        /// are matched by prefix because instances carry suffixes such as "(Clone)".
        /// </summary>
        static int Live<T>(string prefix) where T : Component
            => Object.FindObjectsByType<T>(FindObjectsSortMode.None).Count(c => c.gameObject.activeInHierarchy && c.name.StartsWith(prefix));

        [Fact]
        public void ALandingLureSplashesAndTheLineRipplesNearThePlayer_AmbientEffectsSleepFarFromHim()
        {
            StartInMap();
            Assert.Equal(1, Live<UnityEngine.VFX.VisualEffect>("BubblesStream"));
            // Along the shore to x = 27: the main camera goes with the player, so a cast there still splashes.
            Do("hold D 11");
            // Alpha1 equips slot 1, and a one-second press of the left button charges and throws
            // the cast.
            Do("key Alpha1", "down Mouse0", "wait 1", "up Mouse0");
            int i = 0;
            while (i++ < 300 && Live<UnityEngine.VFX.VisualEffect>("Splash") == 0) Engine.Step();
            var splash = Object.FindObjectsByType<UnityEngine.VFX.VisualEffect>(FindObjectsSortMode.None).Single(e => e.gameObject.activeInHierarchy && e.name.StartsWith("Splash"));
            Transform lure = MapScene.Player.GetComponent<PlayerFishingGearController>().EquipedFishingSet.AttachedLure.transform;
            Assert.True(Vector3.Distance(splash.transform.position, lure.position) < 1f);
            Do("wait 2");
            // Two seconds later the splash has been deactivated again.
            Assert.Equal(0, Live<UnityEngine.VFX.VisualEffect>("Splash"));

            // Winding with the left button moves the line, which must leave at least one active
            // ripple decal after half a second.
            Do("down Mouse0", "wait 0.5");
            Assert.True(Live<UnityEngine.Rendering.HighDefinition.WaterDecal>("Ripple") > 0);
            Do("up Mouse0");

            // 31 m from the bubbles at (4, -1, 8), they sleep.
            Do("hold S 4");
            // The bubbles effect that was live at the start has been deactivated.
            Assert.Equal(0, Live<UnityEngine.VFX.VisualEffect>("BubblesStream"));
        }

        [Fact]
        public void TheFrameRateIsCapped_TheWalkVisitsItsPointsAndWritesItsFiles()
        {
            StartInMap();
            Assert.Equal(60, Application.targetFrameRate);
            // An unknown walk name leaves the input on, while the Lake walk takes it away until
            // the walk ends.
            Do("console StartPerformanceTest Nowhere");
            Assert.True(MapScene.Player.GetComponent<PlayerInput>().enabled);

            Do("console StartPerformanceTest Lake");
            Assert.False(MapScene.Player.GetComponent<PlayerInput>().enabled);
            int i = 0;
            while (i++ < 3000 && !MapScene.Player.GetComponent<PlayerInput>().enabled) Engine.Step();
            Assert.True(MapScene.Player.GetComponent<PlayerInput>().enabled);
            Do("wait 2");
            Vector3 end = MapScene.Player.transform.position;
            // Checks the horizontal distance to (0, -6); end.z - -6f is end.z + 6, so an end at
            // (0.3, y, -6.4) gives 0.5 and passes.
            Assert.True(new Vector2(end.x, end.z - -6f).magnitude < 1f);
            // The walk's files must have exactly the extensions .png, .raw and .snap, with three
            // files of each.
            string[] files = Directory.GetFiles(SaveFolder, "Lake_Lake_*").Select(Path.GetExtension).ToArray();
            Assert.Equal(new[] { ".png", ".raw", ".snap" }, files.Distinct().OrderBy(e => e));
            Assert.All(new[] { ".png", ".raw", ".snap" }, e => Assert.Equal(3, files.Count(f => f == e)));
        }

        [Fact]
        public void StoppingTheWalkGivesTheInputBackAndStandsThePlayer()
        {
            StartInMap();
            Do("console StartPerformanceTest Lake", "wait 5.5");
            // Stops the walk directly on the manager, in the middle of the walk.
            Object.FindFirstObjectByType<AutoPerformanceTests.AutoPerformanceTestManager>().StopPerformanceTest();
            Do("wait 0.2");
            Assert.True(MapScene.Player.GetComponent<PlayerInput>().enabled);
            Vector3 stopped = MapScene.Player.transform.position;
            Do("wait 1");
            // The position must be exactly the same a second later, so the player does not drift
            // after the walk is stopped.
            Assert.Equal(stopped, MapScene.Player.transform.position);
        }

        [Fact]
        public void TheConsoleSwitchesTheFPSOverlayOn()
        {
            StartInMap();
            Assert.DoesNotContain("Map/HUD/Performance", Show());
            // The overlay is absent until the console command turns it on.
            Do("console EnableFPSCounter true", "wait 1");
            Assert.Contains("Map/HUD/Performance: FPS: 50", Show());
        }

        [Fact]
        public void WaterQualityAndAntiAliasingAreSavedRestoredAndAppliedInTheMap()
        {
            Start();
            // Water quality option 0 and anti-aliasing option 3 are chosen in the menu before
            // entering the map; in the map they appear as a foam resolution of 256 and SMAA.
            Do("click Canvas/Panels/Home/Settings", "select Canvas/Panels/Settings/WaterQuality 0", "select Canvas/Panels/Settings/Antialiasing 3");
            StartInMap();
            string shown = Show();
            Assert.Contains("foam 256", shown);
            Assert.Contains("anti-aliasing SubpixelMorphologicalAntiAliasing", shown);
        }
    }
}
