/*
 * Builds the lake map under one "Map" root that stays inactive until the end: water and two ground
 * boxes, the fishing line manager with its solver and line prefabs, the player, the HUD and the
 * in-game menu. It then hands the same root to MapFish, MapWorld, MapEnvironment and
 * MapMultiplayer. Components go in through Ui.Add, which wires project assets on each, and
 * ProjectAssets.Set fills named members afterwards. Since Unity runs no Awake or OnEnable on
 * inactive objects, activating the root last starts every part only once all references are in
 * place.
 */
using ECM2;
using ECM2.Examples.FirstPerson;
using Obi;
using RootMotion.FinalIK;
using SOLRIVEX.MagicBlend.Runtime;
using TMPro;
using UFS3;
using UnityEngine;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.SceneManagement;

namespace GameHost
{
    /// <summary>
    /// The map scene that the chapter's Play loads ("Lake", chapter ID "lake"): a lake whose water
    /// surface is at height 0 north of z = 0, a shore to the south, the player on the shore facing the
    /// water, the line manager and the HUD readouts. Built inactive, wired, then switched on.
    /// </summary>
    public static class MapScene
    {
        public const string Name = "Lake";
        public const string ChapterID = "lake";

        /// <summary>
        /// Assigned by Build and replaced on each new Build; null before the first one.
        /// </summary>
        public static GameObject Player { get; private set; }

        public static void Build(Scene scene)
        {
            GameObject map = new GameObject("Map");
            // Everything added below stays dormant until the SetActive(true) at the end of Build.
            map.SetActive(false);
            Transform m = map.transform;

            // Water and ground.
            var water = Ui.Add<GameWater>(Ui.Place("GameWater", m));
            water.WaterSurface = Ui.Place("WaterSurface", water.transform).AddComponent<WaterSurface>();
            // The shore spans x -30..30, z -50..0 and y -2.2..0.2, so its top is 0.2 and its north
            // edge meets the lake at z = 0.
            Ground("Shore", m, new Vector3(-30f, -1f, -50f), new Vector3(60f, 2.4f, 50f));
            // The lake bed spans x -30..30 and z 0..100, with its top at y -5, five metres under
            // the water surface at 0.
            Ground("LakeBed", m, new Vector3(-30f, -6f, 0f), new Vector3(60f, 2f, 100f));

            // Lines and their solvers.
            GameObject lines = Ui.Place("FishingLineManager", m);
            var manager = Ui.Add<FishingLineManager>(lines);
            ProjectAssets.Set(manager, "solverTemplate", Prefabs.Solver);
            ProjectAssets.Set(manager, "setSpinningObj", Prefabs.SpinningLine);
            ProjectAssets.Set(manager, "setFloatLineObj", Prefabs.FloatLine);
            // The ObiUpdater lives on a child of the manager object, so it comes and goes with the
            // lines.
            ProjectAssets.Set(manager, "_ObiUpdater", Ui.Place("ObiUpdater", lines.transform).AddComponent<ObiUpdater>());

            Player = BuildPlayer(m);
            Hud(m);
            var menu = Ui.Add<InGameMenu>(Ui.Place("InGameMenu", m));
            // The listener sits on the menu's own object; the main-menu and inventory button
            // events open the menu or its inventory.
            var menuKeys = Ui.Add<Obvious.Soap.EventListenerNoParam>(menu.gameObject);
            // Ui.Call stores menu.Open as a persistent call, because menu is a UnityEngine.Object.
            menuKeys.AddResponse(ProjectAssets.Get<Obvious.Soap.ScriptableEventNoParam>("OnMainMenuButtonPressed"), Ui.Call(menu.Open));
            menuKeys.AddResponse(ProjectAssets.Get<Obvious.Soap.ScriptableEventNoParam>("OnInventoryButtonPressed"), Ui.Call(menu.OpenInventory));
            // Player is already set when these parts build, and they share the same inactive root.
            MapFish.Build(m);
            MapWorld.Build(m);
            MapEnvironment.Build(m);
            MapMultiplayer.Build(m);
            map.SetActive(true);
        }

        /// <summary>A ground box laid out from its corner, as a terrain is.</summary>
        static void Ground(string name, Transform parent, Vector3 corner, Vector3 size)
        {
            GameObject go = Ui.Place(name, parent, corner);
            // The box carries the "Terrain" layer and nothing else: it has a collider but no
            // renderer.
            go.layer = LayerMask.NameToLayer("Terrain");
            var box = go.AddComponent<BoxCollider>();
            box.size = size;
            // The centre is offset by half the width and depth, so the corner is the box's minimum
            // x and z. Y is centred on the corner, so the box extends size.y/2 above and below it.
            // Example: corner y -1 and height 2.4 give y -2.2..0.2.
            box.center = new Vector3(size.x / 2f, 0f, size.z / 2f);
        }

        /// <summary>
        /// The player on the shore at (0, 0.2, -2) facing the water: input, character, gear, hands and
        /// catch controllers on the root; the model with its animator, IK and the rod root in the hand.
        /// </summary>
        static GameObject BuildPlayer(Transform parent)
        {
            // The player starts at height 0.2, the top of the shore, two metres south of the
            // water's edge.
            GameObject player = Ui.Place("Player", parent, new Vector3(0f, 0.2f, -2f));
            Ui.Add<PlayerInput>(player);
            Ui.Add<ECM2.Examples.FirstPerson.FirstPersonCharacter>(player);
            Ui.Add<CharacterLook>(player);

            var (model, ik, rodRoot, waga) = Body(player.transform);

            var holdCast = Ui.Add<HoldAction>(Ui.Place("CastHold", player.transform));
            // Only the cast hold gets a button here, the left mouse button; CutLineHold is created
            // without one.
            holdCast.holdButton = ProjectAssets.Get<Obvious.Soap.BoolVariable>("IsLeftMouseButtonPressed");
            var holdCut = Ui.Add<HoldAction>(Ui.Place("CutLineHold", player.transform));
            var gear = Ui.Add<PlayerFishingGearController>(player);
            ProjectAssets.Set(gear, "rodRoot", rodRoot);
            ProjectAssets.Set(gear, "cutLineAction", holdCut);

            // The throw starts 1.5 m above the player root. The target cylinder goes under the map
            // instead, so it does not move with the player.
            var trajectory = Ui.Add<TrajectoryThrow>(Ui.Place("Trajectory", player.transform, new Vector3(0f, 1.5f, 0f)));
            trajectory.launchPoint = trajectory.transform;
            trajectory.targetCylinder = Ui.Place("TargetCylinder", parent).transform;
            var aim = Ui.Add<AimTarget>(Ui.Place("AimTarget", player.transform, new Vector3(0f, 1.5f, 2f)));
            ProjectAssets.Set(aim, "root", aim.transform);
            // The targets are offsets from the aim root, which is 2 m ahead: default 1 m further
            // out, pull 1 m up and 0.5 m out, pull-left and pull-right 1 m to either side of that.
            ProjectAssets.Set(aim, "defaultAimTarget", Ui.Place("Default", aim.transform, new Vector3(0f, 0f, 1f)).transform);
            ProjectAssets.Set(aim, "debugAimTarget", Ui.Place("Debug", aim.transform).transform);
            ProjectAssets.Set(aim, "pullAimTarget", Ui.Place("Pull", aim.transform, new Vector3(0f, 1f, 0.5f)).transform);
            ProjectAssets.Set(aim, "pullLeftTarget", Ui.Place("PullLeft", aim.transform, new Vector3(-1f, 1f, 0.5f)).transform);
            ProjectAssets.Set(aim, "pullRightTarget", Ui.Place("PullRight", aim.transform, new Vector3(1f, 1f, 0.5f)).transform);

            var hands = Ui.Add<PlayerHandsController>(player);
            ProjectAssets.Set(hands, "_HoldAction", holdCast);
            hands.waga = waga;
            hands.aimTarget = aim;
            hands.HandPreciseThrowTarget = Ui.Place("PreciseThrowTarget", player.transform, new Vector3(0.3f, 1.6f, 0.2f)).transform;
            // Being kinematic, the pick bone moves only with its transform, not under gravity or
            // collisions.
            hands.PrecisePickBone = Ui.Place("PrecisePickBone", player.transform, new Vector3(0.3f, 1.4f, 0.4f)).AddComponent<Rigidbody>();
            hands.PrecisePickBone.isKinematic = true;

            var catcher = Ui.Add<PlayerFishCatchController>(player);
            ProjectAssets.Set(catcher, "_HandCatchTarget", Ui.Place("HandCatchTarget", player.transform, new Vector3(0f, 1.2f, 0.5f)).transform);
            ProjectAssets.Set(catcher, "_RigTarget", Ui.Place("RigTarget", player.transform).transform);
            ProjectAssets.Set(catcher, "_FishTarget", Ui.Place("FishTarget", player.transform).transform);
            // This is the same PlayerIK that Body put on the model.
            ProjectAssets.Set(catcher, "_PlayerIK", ik);
            Ui.Add<PlayerComponenetsController>(player);

            var playerAnimator = Ui.Add<PlayerAnimator>(model);
            // The animator reads gear, which is why the gear controller is created first.
            ProjectAssets.Set(playerAnimator, "_PlayerEquipment", gear);
            return player;
        }

        /// <summary>
        /// What our player and the other player's avatar share: the model with its animator layers, blend, IK rig, left hand
        /// target and the rod root in the right hand; and the scale (hidden), whose reading drops while its body swings.
        /// </summary>
        public static (GameObject model, PlayerIK ik, Transform rodRoot, Waga waga) Body(Transform body)
        {
            GameObject model = Ui.Place("Model", body);
            // The animator is given three named layers: base, torso and right arm.
            model.AddComponent<Animator>().LayerNames = new[] { "Base Layer", "Torso", "R Arm" };
            model.AddComponent<MagicBlending>();
            model.AddComponent<LookAtIK>();
            model.AddComponent<AimIK>();
            model.AddComponent<FullBodyBipedIK>();
            model.AddComponent<ArmIK>();
            var ik = Ui.Add<PlayerIK>(model);
            ProjectAssets.Set(ik, "_LeftHandTransform", Ui.Place("LeftHand", model.transform, new Vector3(-0.3f, 1.2f, 0.3f)).transform);
            // The scale starts inactive (hidden), 1.2 m up and 0.6 m in front of the body.
            GameObject scale = Ui.Place("Waga", body, new Vector3(0f, 1.2f, 0.6f), false);
            scale.AddComponent<Rigidbody>().isKinematic = true;
            var waga = Ui.Add<Waga>(scale);
            waga.hookRbody = Ui.Place("Hook", scale.transform).AddComponent<Rigidbody>();
            waga.hookRbody.isKinematic = true;
            ProjectAssets.Set(waga, "textMesh", Ui.Place("Weight", scale.transform).AddComponent<TextMeshPro>());
            // RodRoot mirrors the left-hand target on the right side (x 0.3 against -0.3) at the
            // same height.
            return (model, ik, Ui.Place("RodRoot", model.transform, new Vector3(0.3f, 1.2f, 0.3f)).transform, waga);
        }

        /// <summary>The HUD readouts of the rig: cast power, reel, drag, gear wear, lure state.</summary>
        static void Hud(Transform parent)
        {
            // Ui.Node gives the HUD a RectTransform, as UI objects need.
            Transform hud = Ui.Node("HUD", parent).transform;
            // The cast-power meter: its bar fills inside the counter object that shows while the cast charges.
            var power = Ui.Add<UI_ActionCounter>("CastPower", hud);
            GameObject meter = Ui.Node("Meter", power.transform);
            ProjectAssets.Set(power, "counterObject", meter);
            ProjectAssets.Set(power, "barImage", Ui.Add<UnityEngine.UI.Image>("Bar", meter.transform));
            // Filled gives each empty text, image, canvas group or transform member its own child
            // object.
            Ui.Filled<UI_ReelMapping>("Reel", hud);
            Ui.Filled<UI_ReelingSpeed>("ReelingSpeed", hud);
            Ui.Filled<UI_ReelDragNotifyPanel>("DragNotify", hud).gameObject.AddComponent<CanvasGroup>();
            Ui.Filled<UI_GearDamageIndicator>("Tension", hud);
            // The asset names are built from the part. For "Rod" they are RodTensionScale,
            // RodDamage and onRodInDamage; Reel and Line follow the same pattern.
            foreach (string part in new[] { "Rod", "Reel", "Line" })
            {
                var damage = Ui.Filled<UI_GearDamage>(part + "Damage", hud);
                damage.tensionScale = ProjectAssets.Get<Obvious.Soap.FloatVariable>(part + "TensionScale");
                ProjectAssets.Set(damage, "GearDamage", ProjectAssets.Get<Obvious.Soap.FloatVariable>(part + "Damage"));
                ProjectAssets.Set(damage, "_onDamageRaised", ProjectAssets.Get<Obvious.Soap.ScriptableEventNoParam>("on" + part + "InDamage"));
            }
            foreach (string method in new[] { "spinning", "float" })
            {
                // Each lure-state node and its IntVariable share one name: spinningLureState or
                // floatLureState.
                GameObject state = Ui.Node(method + "LureState", hud);
                state.AddComponent<CanvasGroup>();
                state.AddComponent<Animator>();
                Ui.Add<UI_LureBehaviour>(state).lureStateId = ProjectAssets.Get<Obvious.Soap.IntVariable>(method + "LureState");
            }
            // Like DragNotify, the broken-gear panel gets a CanvasGroup added after Filled.
            Ui.Filled<UI_GearBreaked>("GearBroken", hud).gameObject.AddComponent<CanvasGroup>();
        }
    }
}
