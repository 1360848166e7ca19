using System.Collections.Generic;
using Michsky.UI.Heat;
using Michsky.UI.MTP;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using static GameHost.ProjectAssets;

namespace GameHost
{
    /// <summary>
    /// The map scene's part for the fish: the fish system with one zone in the water in front
    /// of the shore, the boat's sonar, the catch panel with its keep and release hold bars; and
    /// the main menu inventory's fish book and keep net.
    /// </summary>
    public static class MapFish
    {
        /// <summary>Called by MapScene.Build while the map root is still inactive.</summary>
        public static void Build(Transform map)
        {
            var sources = Get<ScriptableListGameObject>("distanceSourceObjects");
            Ui.Add<BindGameObjectToScriptableList>(MapScene.Player).listGameObject = sources;

            // The zone: a sphere of spawn points 8 m out and 2.5 m down, above the lake bed (top at y = -5).
            var system = Ui.Add<FishSystemManager>(Ui.Place("FishSystem", map, Vector3.zero));
            system.fishControllerPrefab = Resources.Load<FishController>("Fish");
            system.FishPreset = Resources.Load<FishOnMapPreset>("FishOnMapPreset");
            system.terrainMask = LayerMask.GetMask("Terrain");
            GameObject zoneGo = Ui.Place("FishZone", system.transform, new Vector3(0f, -2.5f, 10f));
            var sampler = zoneGo.AddComponent<SpherePointSampler>();
            sampler.radius = 5f;
            sampler.spacing = Vector3.one;
            sampler.Points = new List<Vector3>();
            var zone = Ui.Add<FishZoneObject>(zoneGo);
            zone.radius = sampler.radius;
            zone.maxFishes = 6;
            zone.fishSystemManager = system;
            zone.fishPreset = system.FishPreset;
            zone.terrainMask = system.terrainMask;
            Set(zone, "fishControllers", new List<FishController>());

            CatchPanel(map.Find("HUD"));
        }

        /// <summary>The catch announcement: name, weight, record titles, and the buy panel with its two hold bars.</summary>
        static void CatchPanel(Transform hud)
        {
            var panel = Ui.Add<UI_FishCatchPanel>("CatchPanel", hud);
            Set(panel, "_FishNameTitle", Title("FishName", panel.transform, "CAUGHT", "", ""));
            Set(panel, "_FishWeightTitle", Title("FishWeight", panel.transform, ""));
            Set(panel, "_NewRecordTitle", Title("NewRecord", panel.transform, "NEW RECORD"));
            GameObject buy = Ui.Node("BuyPanel", panel.transform, false);
            var group = buy.AddComponent<CanvasGroup>();
            group.alpha = 0f;
            Set(panel, "_BuyPanelGroup", group);
            HoldBar("Keep", buy.transform, "Hold the left mouse button to keep", "IsLeftMouseButtonPressed", "OnFishBarCollectApply");
            HoldBar("Release", buy.transform, "Hold the right mouse button to release", "IsRightMouseButtonPressed", "OnFishBarThrowApply");
        }

        static StyleManager Title(string name, Transform parent, params string[] texts)
        {
            var title = Ui.Add<StyleManager>(name, parent, false);
            for (int i = 0; i < texts.Length; i++) title.textItems.Add(Ui.Text("Text" + i, title.transform, texts[i]));
            return title;
        }

        static void HoldBar(string name, Transform parent, string label, string button, string onComplete)
        {
            GameObject go = Ui.Node(name, parent);
            var progress = Ui.Add<ProgressBar>(go);
            progress.barImage = Ui.Add<UnityEngine.UI.Image>("Bar", go.transform);
            var hold = Ui.Add<HoldAction>(go);
            var bar = Ui.Add<UI_FishCollectBar>(go);
            hold.holdDuration = bar.HoldDuration;
            Ui.On(hold.OnValueChanged, progress.SetValue);
            bar.HoldButton = Get<BoolVariable>(button);
            bar.OnComplete = Get<ScriptableEventNoParam>(onComplete);
            Ui.Text("Label", go.transform, label);
        }

        /// <summary>The sonar the boat brings (its sonarPrefab): the fish finder with its screen, which scrolls ground and fish marks and reads the depth.</summary>
        public static GameObject SonarPrefab()
        {
            GameObject sonar = Engine.NewPrefab("Sonar");
            var finder = Ui.Add<FishFinderController>(sonar);
            Transform screen = Ui.Node("Screen", sonar.transform).transform;
            Set(finder, "_fishView", SonarMark("FishMark", screen));
            Set(finder, "_ground", SonarMark("GroundMark", screen));
            var depth = Ui.Add<BindTextMeshPro>(Ui.Text("Depth", screen).gameObject);
            depth.floatVariable = finder.CurrentSonarDepth;
            depth.prefix = "Depth: ";
            depth.suffix = " m";
            depth.format = "0.0";
            return sonar;
        }

        static SonarViewObject SonarMark(string name, Transform parent)
        {
            var mark = Ui.Add<SonarViewObject>(name, parent, false);
            mark.MinMaxDepth = new Vector2(-100f, 0f);
            mark.DestroyXPos = -100f;
            return mark;
        }

        /// <summary>The fish book and the keep net in the main menu's inventory panel; a sold fish goes through the profile.</summary>
        public static void Menu(Transform inventory)
        {
            var book = Ui.Add<UI_FishBookMenu>("FishBook", inventory);
            book.ButtonParent = Ui.Node("List", book.transform).transform;
            book.NoRecordsText = Ui.Text("NoRecords", book.transform, "No records yet.").gameObject;
            book.FishButtonTemplate = FishEntry<UI_FishRecordButton>("Record", false);

            var net = Ui.Add<UI_FishNetPanel>("FishNet", inventory);
            net.FishButtonsParent = Ui.Node("List", net.transform).transform;
            net.NoFishInNetTextObj = Ui.Text("Empty", net.transform, "The keep net is empty.").gameObject;
            net.FishButtonTemplate = FishEntry<UI_FishButton>("Fish", true);
            Ui.Add<EventListenerInt>("FishNetListener", inventory)
                .AddResponse(Get<ScriptableEventInt>("OnSellFishFromFishNetClick"), Ui.Call<int>(Profile.SellFish));
        }

        static T FishEntry<T>(string name, bool sell) where T : Component
        {
            GameObject go = Engine.NewPrefab(name);
            var shop = Ui.Add<ShopButtonManager>(go);
            shop.descriptionObj = Ui.Text("Weight", go.transform);
            T entry = Ui.Add<T>(go);
            Set(entry, "IconTransform", Ui.Node("Icon", go.transform).transform);
            if (entry is UI_FishButton fish) Ui.Button("Sell", go.transform, "Sell", fish.SellFish);
            return entry;
        }
    }
}
