using System.Collections.Generic;
using System.Linq;
using Assets.Code.Scripts;
using AutoPerformanceTests;
using Michsky.UI.Heat;
using Obvious.Soap;
using QFSW.QC;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;
using UnityEngine.VFX;

namespace GameHost
{
    /// <summary>
    /// The map scene's part for the environment: the day clock with sun and moon, the clock and day
    /// texts, the T window, the water look, rain and fog, the water effects of fish and line, the ambient effects,
    /// frame pacing, the performance overlay and the automated performance walk "Lake".
    /// </summary>
    public static class MapEnvironment
    {
        /// <summary>Game hours per second of the clock: one hour a minute.</summary>
        public const float ClockSpeed = 1f / 60f;

        static VisualEffect _splash;
        static WaterDecal _ripple;
        static VFXManagerData.VFXPrefabMapping[] _ambient;

        /// <summary>Called by Prefabs.Register: the splash, ripple and ambient effect prefabs, and the fish's water effects.</summary>
        public static void RegisterPrefabs()
        {
            _splash = Engine.NewPrefab("Splash", typeof(VisualEffect)).GetComponent<VisualEffect>();
            _ripple = Engine.NewPrefab("Ripple", typeof(WaterDecal)).GetComponent<WaterDecal>();
            _ambient = new[] { VFXPrefab.TestVFX, VFXPrefab.BubblesStream }.Select(p => new VFXManagerData.VFXPrefabMapping
            {
                Name = p,
                Prefab = Engine.NewPrefab(p.ToString(), typeof(VisualEffect)).GetComponent<VisualEffect>(),
            }).ToArray();
            ProjectAssets.Set(Ui.Add<FishFX>(Resources.Load<GameObject>("Fish")), "_decalPrefab", _ripple);
        }

        /// <summary>Called by MapScene.Build while the map root is still inactive.</summary>
        public static void Build(Transform map)
        {
            Transform env = Ui.Place("Environment", map).transform;
            Transform hud = map.Find("HUD");
            Transform camera = map.GetComponentsInChildren<Camera>(true).FirstOrDefault(c => c.CompareTag("MainCamera"))?.transform ?? MapScene.Player.transform;
            Ui.Add<FrameRateManager>(env.gameObject);
            Clock(env, hud);
            Water(map, env);
            Effects(env, camera);
            PerformanceWalk(map, env, hud);
        }

        /// <summary>
        /// Sun (with its HDRP shadow data and the clock that counts the days) and moon; the weather controller
        /// lighting them by the hour from curves keyed from its day settings; the clock
        /// and day texts; the T window with its slider, Apply and Cancel.
        /// </summary>
        static void Clock(Transform env, Transform hud)
        {
            GameObject sunGo = Ui.Place("Sun", env);
            var sun = sunGo.AddComponent<Light>();
            var lights = sunGo.AddComponent<DirectionalLightsController>();
            ProjectAssets.Set(lights, "_HDLight", sunGo.AddComponent<HDAdditionalLightData>());
            ProjectAssets.Wire(lights);
            lights.TimeScale = ClockSpeed;
            var moon = Ui.Place("Moon", env).AddComponent<Light>();
            moon.transform.localEulerAngles = new Vector3(60f, 180f, 0f);

            // Its clock stands still (the authored timeScale is 0): the lights controller keeps the time.
            var weather = env.gameObject.AddComponent<WeatherController>();
            ProjectAssets.Set(weather, "weather", ProjectAssets.Get<ScriptableWeatherVariable>("weatherType"));
            ProjectAssets.Wire(weather);
            ProjectAssets.Set(weather, "sunLight", sun);
            ProjectAssets.Set(weather, "moonLight", moon);
            // Time, sun pitch, moon, sun intensity, colour temperature.
            float[][] day = { new[] { 0f, -90f, 0.5f, 0f, 4000f }, new[] { 6f, 0f, 0.1f, 0.5f, 3000f }, new[] { 12f, 90f, 0f, 10f, 6500f },
                new[] { 18f, 180f, 0.1f, 0.5f, 3000f }, new[] { 24f, 270f, 0.5f, 0f, 4000f } };
            weather.dayTimeSettingList = day.Select(d => new WeatherController.DayTimeSetting
            { Time = d[0], SunX = d[1], MoonIntesity = d[2], SunIntensity = d[3], ColorTemp = d[4], IsSunArise = d[0] == 6f }).ToList();
            weather.dayTimeSetting = weather.dayTimeSettingList[2];
            // Keyed from the settings as its CreateAnimationCurves keys them, each key flat: the slopes AddKey(time, value)
            // gives a key overshoot at each turn (the sun would brighten after noon and fall below zero at dusk).
            string[] curves = { "sunXCurve", "moonLightCurve", "sunLightCurve", "sunColorTempCurve" };
            for (int c = 0; c < curves.Length; c++)
            {
                var curve = new AnimationCurve { postWrapMode = WrapMode.PingPong };
                foreach (float[] d in day) curve.AddKey(new Keyframe(d[0], d[c + 1]));
                ProjectAssets.Set(weather, curves[c], curve);
            }

            var clock = Ui.Text("Clock", hud);
            clock.gameObject.AddComponent<BindTextMeshPro>().stringVariable = ProjectAssets.Get<StringVariable>("dayTimeConverted");
            var dayCount = Ui.Text("Day", hud).gameObject.AddComponent<BindTextMeshPro>();
            dayCount.intVariable = ProjectAssets.Get<IntVariable>("Day");
            dayCount.prefix = "Day ";

            GameObject picker = Ui.Node("ChangeDayTime", hud);
            GameObject window = Ui.Node("ChangeDayTimeWindow", picker.transform, false);
            var slider = Ui.Add<SliderManager>("TimeSlider", window.transform);
            slider.mainSlider = Ui.Add<Slider>("Slider", slider.transform);
            var change = picker.AddComponent<UI_ChangeDayTime>();
            ProjectAssets.Set(change, "timeText", Ui.Text("Time", window.transform));
            ProjectAssets.Set(change, "sliderManager", slider);
            ProjectAssets.Set(change, "modalWindowManager", Ui.Add<ModalWindowManager>(window));
            ProjectAssets.Wire(change);
            Ui.Button("Apply", window.transform, "Apply", change.ApplyTime);
            Ui.Button("Cancel", window.transform, "Cancel", change.CancelTime);
        }

        /// <summary>
        /// The water's colour through the day and its "Water" layer for the line's crossing point; rain, and the
        /// global volume whose fog thins by day and thickens with rain (both read the weather number: 2 and up rain).
        /// </summary>
        static void Water(Transform map, Transform env)
        {
            var water = map.Find("GameWater").GetComponent<GameWater>();
            water.curves = new Gradient();
            water.curves.SetKeys(
                new[] { new GradientColorKey(new Color(0.02f, 0.05f, 0.1f), 0f), new GradientColorKey(new Color(0f, 0.35f, 0.3f), 0.5f), new GradientColorKey(new Color(0.02f, 0.05f, 0.1f), 1f) },
                new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
            GameObject surface = Ui.Place("WaterLayer", water.WaterSurface.transform, new Vector3(0f, -0.5f, 50f));
            surface.layer = LayerMask.NameToLayer("Water");
            var box = surface.AddComponent<BoxCollider>();
            box.size = new Vector3(60f, 1f, 100f);
            box.isTrigger = true;

            GameObject rain = Ui.Place("Rain", env, new Vector3(0f, 20f, 0f));
            ProjectAssets.Set(Ui.Add<RainFX>(rain), "_particleSystem", rain.AddComponent<ParticleSystem>());

            GameObject volumeGo = Ui.Place("GlobalVolume", env);
            var volume = volumeGo.AddComponent<Volume>();
            volume.sharedProfile = ScriptableObject.CreateInstance<VolumeProfile>();
            volume.sharedProfile.components.Add(ScriptableObject.CreateInstance<Fog>());
            volume.sharedProfile.components.Add(ScriptableObject.CreateInstance<CloudLayer>());
            var fog = Ui.Add<GlobalVolumeController>(volumeGo);
            ProjectAssets.Set(fog, "globalVolume", volume);
            fog.dayFog = new AnimationCurve(new Keyframe(0f, 150f), new Keyframe(6f, 120f), new Keyframe(12f, 400f), new Keyframe(18f, 200f), new Keyframe(24f, 150f));
            fog.rainingFog = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, -50f), new Keyframe(2f, -100f), new Keyframe(3f, -130f), new Keyframe(4f, -80f));
        }

        /// <summary>
        /// The water effects manager (splashes, ripple decals culled by distance to the camera), the line's
        /// effects, and the ambient effects with their holders baked into the manager data as the editor tool does.
        /// </summary>
        static void Effects(Transform env, Transform camera)
        {
            GameObject fx = Ui.Place("WaterFXManager", env);
            var manager = fx.AddComponent<WaterFXManager>();
            ProjectAssets.Set(manager, "_splashPrefab", _splash);
            ProjectAssets.Set(manager, "_playerCameraTransform", camera);
            ProjectAssets.Wire(manager);
            var line = Ui.Place("FishingLineFX", env).AddComponent<FishingLineFX>();
            ProjectAssets.Set(line, "_gearController", MapScene.Player.GetComponent<PlayerFishingGearController>());
            ProjectAssets.Set(line, "_decalPrefab", _ripple);
            ProjectAssets.Set(line, "_splashPrefab", _splash);

            GameObject ambient = Ui.Place("AmbientVFX", env);
            var holders = new List<VFXInstanceDataHolder>();
            foreach ((Vector3 at, VFXPrefab[] prefabs) in new[] { (new Vector3(4f, -1f, 8f), new[] { VFXPrefab.BubblesStream }),
                (new Vector3(-10f, -1f, 30f), new[] { VFXPrefab.BubblesStream, VFXPrefab.TestVFX }), (new Vector3(0f, -1f, 70f), new[] { VFXPrefab.BubblesStream }) })
            {
                var holder = Ui.Place("Bubbles", ambient.transform, at).AddComponent<VFXInstanceDataHolder>();
                holder.Prefabs = prefabs;
                holder.Initialize();
                holders.Add(holder);
            }
            var data = ScriptableObject.CreateInstance<VFXManagerData>();
            data.name = "VFXManagerData";
            data.Prefabs = _ambient;
            data.InstanceData = holders.Select(h => h.InstanceData).ToArray();
            data.PrefabMap = holders.Select(h => new PrefabMap { PrefabIndices = h.Prefabs.Select(p => (int)p).ToArray() }).ToArray();
            var vfx = Ui.Place("VFXManager", env).AddComponent<VFXManager>();
            ProjectAssets.Set(vfx, "_dataSource", data);
            ProjectAssets.Set(vfx, "_cullingDistance", 30f);
            ProjectAssets.Set(vfx, "_updateMode", UpdateManager.UpdateMode.Always);
        }

        /// <summary>
        /// The console, the performance overlay (off until enabled) and the walk "Lake" along four shore points,
        /// each with a screenshot, a memory snapshot and a profiler log; started with "console StartPerformanceTest Lake".
        /// </summary>
        static void PerformanceWalk(Transform map, Transform env, Transform hud)
        {
            var console = Ui.Place("QuantumConsole", env).AddComponent<QuantumConsole>();
            var monitor = Ui.Add<PerformanceMonitor>(env.gameObject);
            monitor.performanceText = Ui.Text("Performance", hud);
            monitor.performanceText.gameObject.SetActive(false);

            GameObject walk = Ui.Place("PerformanceWalk", env);
            var setup = walk.AddComponent<AutoPerformanceTestSetup>();
            ProjectAssets.Set(setup, "<TestName>k__BackingField", "Lake");
            ProjectAssets.Set(setup, "_pointsToWalkAlong", new[] { new Vector3(0f, 0.2f, -4f), new Vector3(-8f, 0.2f, -8f), new Vector3(8f, 0.2f, -14f), new Vector3(0f, 0.2f, -6f) }
                .Select((p, i) => Ui.Place("Point" + i, walk.transform, p).transform).ToArray());
            var manager = walk.AddComponent<AutoPerformanceTestManager>();
            ProjectAssets.Set(manager, "_console", console);
            ProjectAssets.Set(manager, "_character", MapScene.Player.GetComponent<ECM2.Character>());
            ProjectAssets.Set(manager, "_cameraManager", map.GetComponentInChildren<CameraManager>(true));
        }
    }
}
