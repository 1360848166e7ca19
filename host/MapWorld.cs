/*
 * Builds the player-side world of the map scene in code under the given map root. Build takes
 * MapScene.Player and publishes it, and later the boat parking spot and exit, through Soap
 * GameObjectVariables. It then adds, in order, the player's body and controllers, the boat with
 * its manager, the leave-area triggers, the camera rig and the HUD. Each helper finds the children
 * it needs by path, such as GameWater/WaterSurface, Shore, Model and HUD, so those must already
 * exist under the map or player. Components are wired either through public fields or through
 * ProjectAssets.Set with a field name, and the parts reach each other through Soap events and
 * variables. Tent is separate and public, and makes the placeable tent prefab.
 */
using System.Collections.Generic;
using Cinemachine;
using Michsky.UI.Heat;
using NWH.DWP2.ShipController;
using NWH.DWP2.WaterData;
using NWH.DWP2.WaterObjects;
using Obvious.Soap;
using TMPro;
using UFS3;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.HighDefinition;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>The map scene's part for the player in the world: movement, boat and its parking spot, leave-area trigger, cameras, tent, flashlight, sounds, HUD.</summary>
    public static class MapWorld
    {
        /// <summary>Where the boat is called from, where it parks, and where the player steps ashore.</summary>
        public static readonly Vector3 BoatSpawnPoint = new Vector3(6f, 1.2f, -2f), BoatParking = new Vector3(6f, 0f, 3f), BoatExit = new Vector3(6f, 0.2f, -3.5f);

        /// <summary>
        /// NameToLayer returns -1 when the name is not a layer defined in the project.
        /// </summary>
        static int Layer(string name) => LayerMask.NameToLayer(name);

        /// <summary>Called by MapScene.Build while the map root is still inactive.</summary>
        public static void Build(Transform map)
        {
            // The player object is published to the Player variable before any part is built on
            // it.
            GameObject player = MapScene.Player;
            ProjectAssets.Get<GameObjectVariable>("Player").Value = player;
            // The third-person rig is a separate node under the map, 2 m up and 6 m behind the
            // origin. Movement gets it as its camera target, and Cameras puts the TPP camera under
            // it.
            Transform tppRig = Ui.Place("TPPCameraRig", map, new Vector3(0f, 2f, -6f)).transform;
            Player(player, map, tppRig);
            Boat(map);
            LeaveArea(map);
            Cameras(map, player, tppRig);
            // HUD and its GearBroken child are found by name, so both must already exist under the
            // map.
            Hud(map.Find("HUD"));
            GameObject blockers = Ui.Place("WaterBlockers", map);
            // A 60 m wide, 3 m high, 0.4 m thick wall centred 1 m up at z 0.2. On the Ignore
            // Raycast layer, default raycasts pass through it.
            var blocker = Ui.Place("Blocker", blockers.transform, new Vector3(0f, 1f, 0.2f)).AddComponent<BoxCollider>();
            blocker.size = new Vector3(60f, 3f, 0.4f);
            blocker.gameObject.layer = Layer("Ignore Raycast");
            Ui.Add<WaterBlockersController>(blockers);
        }

        /// <summary>
        /// Clips load from Resources/Sounds by file name; a missing clip comes back null.
        /// </summary>
        static AudioClip Sound(string name) => Resources.Load<AudioClip>("Sounds/" + name);

        /// <summary>The body (capsule and kinematic rigidbody, as ECM2 needs), water checks, movement, boat use, leaving the area, flashlight and footsteps.</summary>
        static void Player(GameObject player, Transform map, Transform tppRig)
        {
            Transform t = player.transform;
            player.tag = "Player";
            player.layer = Layer("Player");
            var capsule = player.AddComponent<CapsuleCollider>();
            // A capsule 1.8 m tall with a 0.3 m radius, centred at 0.9 m, spans from 0 to 1.8 m,
            // so its bottom sits on the player's origin.
            capsule.center = new Vector3(0f, 0.9f, 0f);
            capsule.height = 1.8f;
            capsule.radius = 0.3f;
            player.AddComponent<Rigidbody>().isKinematic = true;

            WaterSurface water = map.Find("GameWater/WaterSurface").GetComponent<WaterSurface>();
            var swim = Ui.Place("SwimChecker", t, new Vector3(0f, 0.8f, 0f)).AddComponent<WaterCheckComponent>();
            var mid = Ui.Place("MidWaterChecker", t, new Vector3(0f, 0.4f, 0f)).AddComponent<WaterCheckComponent>();
            // Both probes, at 0.8 m and 0.4 m, read the same WaterSurface. The higher one is the
            // swim check and the lower one the mid-water check.
            swim.water = mid.water = water;
            var movement = Ui.Add<PlayerMovementController>(player);
            ProjectAssets.Set(movement, "_SwimChecker", swim);
            ProjectAssets.Set(movement, "_MidWaterChecker", mid);
            // The leave-water probe is 1.2 m up and 0.8 m ahead of the body.
            ProjectAssets.Set(movement, "_LeaveWaterChecker", Ui.Place("LeaveWaterChecker", t, new Vector3(0f, 1.2f, 0.8f)).transform);
            ProjectAssets.Set(movement, "_CameraTPPTarget", tppRig);

            var vehicle = Ui.Add<PlayerVehicleController>(player);
            // The ray starts 1 m up and 0.3 m ahead and reaches 5 m. The masks below select the
            // call post's Interaction layer and the boat's BoatStatic layer.
            vehicle.RayCheckTarget = Ui.Place("RayCheckTarget", t, new Vector3(0f, 1f, 0.3f)).transform;
            vehicle.RayDistance = 5f;
            // With true, GetComponentInChildren also finds a PlayerIK on an inactive child.
            ProjectAssets.Set(vehicle, "_IK", player.GetComponentInChildren<PlayerIK>(true));
            // Each HoldAction gets its own child node. The field names, including
            // _ChangeSetAction, are used exactly as they stand.
            ProjectAssets.Set(vehicle, "_ExitBoatAction", Ui.Add<HoldAction>(Ui.Place("ExitBoatHold", t)));
            ProjectAssets.Set(vehicle, "_ChangeSetAction", Ui.Add<HoldAction>(Ui.Place("ChangeSeatHold", t)));
            // GetMask returns an int, so it is cast to LayerMask to match the field's type.
            ProjectAssets.Set(vehicle, "interactionMask", (LayerMask)LayerMask.GetMask("Interaction"));
            ProjectAssets.Set(vehicle, "boatInteractionMask", (LayerMask)LayerMask.GetMask("BoatStatic"));
            Ui.Add<PlayerLeaveAreaTeleporter>(player);

            Ui.Place("Flashlight", t, new Vector3(0f, 1.6f, 0.2f)).AddComponent<Light>();
            // The Light is added with the node; FlashLight is then added to the same node, found
            // again by name.
            Ui.Add<FlashLight>(t.Find("Flashlight").gameObject);

            // Footsteps: grass on the shore's terrain, sand in the strip by the water.
            player.AddComponent<AudioSource>();
            var steps = Ui.Add<FootstepSound>(player);
            steps.leftFoot = Ui.Place("LeftFoot", t, new Vector3(-0.1f, 0.05f, 0f)).transform;
            steps.rightFoot = Ui.Place("RightFoot", t, new Vector3(0.1f, 0.05f, 0f)).transform;
            // The clips are indexed like the two splat layers built below: 0 is grass, 1 is sand.
            steps.terrainLayerClips = new[] { Sound("Footstep Grass"), Sound("Footstep Sand") };
            // Meshes tagged Water use their own clip instead of a terrain clip.
            steps.meshSurfaces = new List<FootstepSound.MeshSurface> { new FootstepSound.MeshSurface { tag = "Water", clip = Sound("Footstep Water") } };
            // A 60 by 50 m terrain with a 4 by 4 alphamap, so each alphamap cell covers 15 m by
            // 12.5 m.
            var data = new TerrainData { size = new Vector3(60f, 2.4f, 50f), alphamapResolution = 4 };
            var splat = new float[4, 4, 2];
            for (int z = 0; z < 4; z++)
                for (int x = 0; x < 4; x++)
                    splat[z, x, z == 3 ? 1 : 0] = 1f;
            data.SetAlphamaps(0, 0, splat);
            // The Shore node receives a Terrain component carrying this data.
            map.Find("Shore").gameObject.AddComponent<Terrain>().terrainData = data;

            // The head, hidden in first person.
            Transform model = t.Find("Model");
            var head = Ui.Add<HeadOcclude>(model.gameObject);
            // Head is placed 1.7 m up. The Body renderer's one material is named Skin, and
            // slotsChange holds a second material named Skin Transparent.
            head.headObjects = new List<GameObject> { Ui.Place("Head", model, new Vector3(0f, 1.7f, 0f)) };
            head.headRenderer = Ui.Place("Body", model).AddComponent<SkinnedMeshRenderer>();
            head.headRenderer.sharedMaterials = new[] { new Material(Shader.Find("HDRP/Lit")) { name = "Skin" } };
            head.slotsChange = new[] { new Material(Shader.Find("HDRP/Lit")) { name = "Skin Transparent" } };
        }

        /// <summary>
        /// The boat manager on its own root (the game's singleton keeps itself across scene loads, and the boat with it),
        /// the boat (hidden until called; its water object floats it at the height the water's data provider gives),
        /// its parking spot in the water, and the call post on the shore (E).
        /// </summary>
        static void Boat(Transform map)
        {
            var root = new GameObject("BoatManager");
            // Deactivated at once, so GameBoatManager and the boat parts do not wake until
            // root.SetActive(true) at the end of this method.
            root.SetActive(false);
            var manager = Ui.Add<GameBoatManager>(root);

            // The boat is placed at the root's origin and starts inactive.
            GameObject boat = Ui.Place("Boat", root.transform, default, false);
            boat.layer = Layer("BoatStatic");
            var body = boat.AddComponent<Rigidbody>();
            // Rotation is frozen on the body, and a linear damping of 1 slows its drift.
            body.freezeRotation = true;
            body.linearDamping = 1f;
            var hull = boat.AddComponent<BoxCollider>();
            hull.center = new Vector3(0f, 0.6f, 0f);
            // The hull is 2 m wide, 1.6 m high and 4 m long, centred 0.6 m up, so it spans from y
            // -0.2 to 1.4 m.
            hull.size = new Vector3(2f, 1.6f, 4f);
            var ship = boat.AddComponent<AdvancedShipController>();
            ship.vehicleRigidbody = body;
            // Keyboard drive is off until the player boards.
            ship.input.autoSetInput = false;
            boat.AddComponent<WaterObject>();
            WaterSurface water = map.Find("GameWater/WaterSurface").GetComponent<WaterSurface>();
            // The data provider is added to the water surface itself and pointed at that same
            // surface.
            water.gameObject.AddComponent<WaterSurfaceDataProvider>().targetSurface = water;
            var controller = Ui.Add<BoatController>(boat);
            controller.SteeringWheel = Ui.Place("SteeringWheel", boat.transform, new Vector3(0f, 1f, 0.6f)).transform;
            // The hands are placed 0.2 m to either side of the wheel, which is 1 m up and 0.6 m
            // forward.
            controller.SteeringWheelLeftHand = Ui.Place("LeftHand", controller.SteeringWheel, new Vector3(-0.2f, 0f, 0f)).AddComponent<IKTarget>();
            controller.SteeringWheelRightHand = Ui.Place("RightHand", controller.SteeringWheel, new Vector3(0.2f, 0f, 0f)).AddComponent<IKTarget>();
            controller.SteeringWheelRightHand.BoneTarget = IKTarget.BoneConstraint.RightHand;
            controller.SeatTarget = Ui.Place("Seat", boat.transform, new Vector3(0f, 0.3f, 0.2f)).transform;
            controller.FishingTarget = Ui.Place("FishingSeat", boat.transform, new Vector3(0f, 0.3f, -1.4f)).transform;
            controller.boatEmmisionLight = new Material(Shader.Find("HDRP/Lit")) { name = "Boat Lights" };
            // The lights node sits 1.8 m forward, within the hull's 2 m half-length, and starts
            // off.
            GameObject lights = Ui.Place("boat lights root", boat.transform, new Vector3(0f, 1f, 1.8f), false);
            lights.AddComponent<Light>();
            ProjectAssets.Set(controller, "lightsRoot", lights);
            ProjectAssets.Set(controller, "sonarPrefab", MapFish.SonarPrefab());
            ProjectAssets.Set(controller, "sonarParent", boat.transform);
            ProjectAssets.Set(controller, "boatColliderTransform", boat.transform);
            // The static copy of the hull that the lure touches; a trigger here, so it does not push the hull it copies.
            GameObject copy = Ui.Place("BoatStaticCollider", root.transform, default, false);
            copy.layer = Layer("BoatStatic");
            var copyBox = copy.AddComponent<BoxCollider>();
            // The copy takes the hull's centre and size once, here; if the hull box changes, this
            // copy has to follow.
            copyBox.center = hull.center;
            copyBox.size = hull.size;
            copyBox.isTrigger = true;
            ProjectAssets.Set(controller, "coppiedColliderTransform", copy.transform);

            GameObject parking = Ui.Place("BoatParking", map, BoatParking);
            var spot = parking.AddComponent<BoxCollider>();
            spot.center = hull.center;
            // The hull grown by 0.4, 0.2 and 0.4 m gives a 2.4 by 1.8 by 4.4 m trigger. A parked
            // hull fits inside with 0.2 m to spare on each side and 0.1 m above and below.
            spot.size = hull.size + new Vector3(0.4f, 0.2f, 0.4f);
            spot.isTrigger = true;
            ProjectAssets.Get<GameObjectVariable>("BoatParking").Value = parking;
            // PlayerSpawn is the BoatExit node at (6, 0.2, -3.5).
            ProjectAssets.Get<GameObjectVariable>("PlayerSpawn").Value = Ui.Place("BoatExit", map, BoatExit);
            ProjectAssets.Set(manager, "_Boat", boat.transform);
            ProjectAssets.Set(manager, "_AdvancedShip", controller);
            // Collisions are checked against the Default and BoatStatic layers.
            ProjectAssets.Set(manager, "collisionDetectLayer", (LayerMask)LayerMask.GetMask("Default", "BoatStatic"));
            // Boarding turns the keys on, leaving stops the boat and turns them off.
            Ui.Add<EventListenerBool>(root).AddResponse(ProjectAssets.Get<ScriptableEventBool>("OnVehicleEnter"), Ui.Call<bool>(manager.ResetBoat));

            GameObject post = Ui.Place("BoatSpawnPoint", map, BoatSpawnPoint);
            post.layer = Layer("Interaction");
            // The post is a 0.4 by 2 by 0.4 m box on the Interaction layer, the layer the player's
            // interactionMask selects.
            post.AddComponent<BoxCollider>().size = new Vector3(0.4f, 2f, 0.4f);
            var interaction = Ui.Add<InteractionObject>(post);
            // The parking node becomes the interaction's parameter object. The listener below
            // passes on whatever GameObject it receives as spotObject.
            interaction.paramGameObject = parking;
            var horn = Ui.Add<MasterAudioPlayer>(post);
            horn.soundName = "Boat Horn";
            // The static GameBoatManager.Instance is read only when the event fires, after root
            // has been activated. The horn then plays at the post.
            Ui.Add<EventListenerGameObject>(post).AddResponse(interaction.OnEventGameObject,
                Ui.Call<GameObject>(spotObject => GameBoatManager.Instance.SpawnBoat(spotObject), spotObject => horn.PlaySound(post.transform)));
            root.SetActive(true);
        }

        /// <summary>
        /// The south edge of the play area: crossing the register band stores the place to come back to, entering the
        /// leave band (up to the map's south end) starts the 5 s count, stepping back out of it stops the count.
        /// </summary>
        static void LeaveArea(Transform map)
        {
            // The register band is 2 m deep at z -16, spanning z -17 to -15.
            Trigger("LeaveAreaRegister", map, -16f, 2f, ProjectAssets.Get<ScriptableEventNoParam>("OnLeavingPositionRegister").Raise);
            // The leave band is 30 m deep at z -35, spanning z -50 to -20. Walking south, the
            // player crosses the register band first.
            Trigger("LeaveArea", map, -35f, 30f, ProjectAssets.Get<ScriptableEventNoParam>("OnLeavingAreaEnter").Raise,
                ProjectAssets.Get<ScriptableEventNoParam>("OnLeavingAreaExit").Raise);
        }

        /// <summary>
        /// exit is params, so a call with no exit actions, like the register band's, passes an
        /// empty array.
        /// </summary>
        static void Trigger(string name, Transform map, float z, float depth, UnityAction enter, params UnityAction[] exit)
        {
            GameObject go = Ui.Place(name, map, new Vector3(0f, 1f, z));
            var box = go.AddComponent<BoxCollider>();
            // 200 m wide and 10 m tall, centred 1 m up, so each band spans y -4 to 6.
            box.size = new Vector3(200f, 10f, depth);
            box.isTrigger = true;
            var trigger = Ui.Add<TriggerEvent>(go);
            // Only colliders tagged Player fire the trigger, matching the tag Player sets.
            trigger.CheckTag = "Player";
            ProjectAssets.Set(trigger, "_onEnter", Ui.Call(enter));
            ProjectAssets.Set(trigger, "_onExit", Ui.Call(exit));
        }

        /// <summary>The main camera with its brain and culling switcher, and the virtual cameras the camera manager ranks.</summary>
        static void Cameras(Transform map, GameObject player, Transform tppRig)
        {
            Transform t = player.transform;
            GameObject cams = Ui.Place("Cameras", map);
            GameObject main = Ui.Place("MainCamera", cams.transform);
            main.tag = "MainCamera";
            main.AddComponent<Camera>();
            var hd = main.AddComponent<HDAdditionalCameraData>();
            main.AddComponent<CinemachineBrain>();
            var culling = Ui.Add<CinemachineCullingMaskSwitcher>(main);

            // Every virtual camera starts at priority 0; the bobber camera is then lowered to -1.
            CinemachineVirtualCamera Vcam(string name, Transform parent, Transform follow, Transform look)
            {
                var v = Ui.Place(name, parent).AddComponent<CinemachineVirtualCamera>();
                v.Follow = follow;
                v.LookAt = look;
                v.Priority = 0;
                return v;
            }
            Transform head = Ui.Place("CamFPP", t, new Vector3(0f, 1.6f, 0.1f)).transform;
            // CamFPP is at eye height 1.6 m and CamLook 5 m ahead at the same height, so the
            // first-person view looks level along the player's forward.
            Transform look = Ui.Place("CamLook", t, new Vector3(0f, 1.6f, 5f)).transform;
            // The first-person view pitches with the mouse; it is the eye and the camera a placed item aims from.
            t.GetComponent<ECM2.Examples.FirstPerson.FirstPersonCharacter>().cameraParent = head;
            // The precise cast aims where the view looks.
            t.GetComponentInChildren<TrajectoryThrow>(true).lookTarget = Ui.Place("LookTarget", head, new Vector3(0f, 0f, 10f)).transform;
            // Each pass adds a separate GameObjectBinder to the head node, one for eyeObject and
            // one for placementCamGameObject.
            foreach (string eye in new[] { "eyeObject", "placementCamGameObject" })
                ProjectAssets.Set(Ui.Add<GameObjectBinder>(head.gameObject), "gameObjectVar", ProjectAssets.Get<GameObjectVariable>(eye));
            var fpp = Vcam("FPPCamera", cams.transform, head, look);
            // The TPP camera lives under the rig, follows the player and looks at the head node.
            var tpp = Vcam("TPPCamera", tppRig, t, head);
            // The offset keeps this camera 2.5 m above and 4 m behind its follow target.
            Ui.Place("Body", tpp.transform).AddComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0f, 2.5f, -4f);
            var inventory = Vcam("InventoryCamera", cams.transform, t, t);
            Ui.Place("Body", inventory.transform).AddComponent<CinemachineOrbitalTransposer>();
            // The underwater camera starts with no follow or look target. Its offset is 1 m below
            // and 3 m behind.
            var underwater = Vcam("UnderwaterCamera", cams.transform, null, null);
            Ui.Place("Body", underwater.transform).AddComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0f, -1f, -3f);
            underwater.gameObject.AddComponent<UnderwaterVCam>();
            var bobber = Vcam("BobberCamera", head, null, null);
            // At -1, the bobber camera ranks below all the other virtual cameras.
            bobber.Priority = -1;
            // ~mask means every layer except that one, and ~0 means all layers. FPP hides Water
            // Reflections, underwater hides Water, and TPP shows everything. The inventory and
            // bobber cameras have no entry.
            culling.vcamMasks = new[]
            {
                new CinemachineCullingMaskSwitcher.VCamCullingMask { virtualCamera = fpp, cullingMask = ~LayerMask.GetMask("Water Reflections") },
                new CinemachineCullingMaskSwitcher.VCamCullingMask { virtualCamera = tpp, cullingMask = ~0 },
                new CinemachineCullingMaskSwitcher.VCamCullingMask { virtualCamera = underwater, cullingMask = ~LayerMask.GetMask("Water") },
            };

            var manager = Ui.Add<CameraManager>(cams);
            ProjectAssets.Set(manager, "mainCamera", hd);
            ProjectAssets.Set(manager, "fppVCam", fpp);
            ProjectAssets.Set(manager, "tppVCam", tpp);
            ProjectAssets.Set(manager, "inventoryVCam", inventory);
            ProjectAssets.Set(manager, "underwaterCam", underwater);
            ProjectAssets.Set(manager, "bobberVCam", bobber);
            // The phone camera node starts inactive.
            ProjectAssets.Set(manager, "phoneCameraObj", Ui.Place("PhoneCamera", cams.transform, default, false));
            manager.fppCamLook = look;
            // The vehicle look point is 8 m ahead at 1.4 m, and the target is 1.8 m up and 0.2 m
            // behind the player's origin.
            manager.vehicleCamLook = Ui.Place("CamVehicleLook", t, new Vector3(0f, 1.4f, 8f)).transform;
            manager.vehicleCamTarget = Ui.Place("CamVehicleTarget", t, new Vector3(0f, 1.8f, -0.2f)).transform;
            manager.FreeCameraObject = Ui.Place("FreeCamera", cams.transform, default, false);
        }

        /// <summary>The tent an item places: a preview that follows the eye's aim until F fixes it; its spawner point is where teleporting to it leads.</summary>
        public static GameObject Tent()
        {
            GameObject go = Engine.NewPrefab("Tent", typeof(MeshRenderer));
            go.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("HDRP/Lit"));
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(2f, 1.2f, 2f);
            // A 2 by 1.2 by 2 m trigger centred 0.6 m up, so its bottom sits at the tent's origin.
            box.center = new Vector3(0f, 0.6f, 0f);
            box.isTrigger = true;
            // The spawner point is 1.5 m behind the tent's centre and 0.2 m up.
            Ui.Add<TentController>(go).spawnerPoint = Ui.Place("Spawner", go.transform, new Vector3(0f, 0.2f, -1.5f)).transform;
            return go;
        }

        /// <summary>The HUD's world part: hotkey hints, visibility and pop-ups, stamina, lure marker, map marker, position, help, cursor, notices.</summary>
        static void Hud(Transform hud)
        {
            var teleport = Ui.Button("TeleportToTent", hud, "Teleport to tent");
            Ui.On(teleport.onClick, ProjectAssets.Get<ScriptableEventNoParam>("OnTeleport").Raise);
            var hints = Ui.Filled<UI_HUDHotkeys>("Hotkeys", hud);
            var labels = new Dictionary<string, string>
            {
                ["EnterBoat"] = "Hold E - Board", ["FishingSet1"] = "1 - Fishing set 1", ["FishingSet2"] = "2 - Fishing set 2",
                ["CastFar"] = "Hold LMB - Cast", ["CastPrecise"] = "RMB - Precise cast", ["ExitBoat"] = "Hold E - Leave boat",
                ["ChangeSeat"] = "Hold Q - Change seat", ["CallBoat"] = "E - Call boat", ["LeaveWater"] = "Space - Climb out",
                ["cutLine"] = "Hold Q - Cut line", ["cancelPreciseCast"] = "RMB - Cancel", ["doPreciseCast"] = "LMB - Throw",
                ["zoom"] = "Z - Zoom", ["resetLine"] = "Hold LMB - Reel in", ["boatLights"] = "F - Lights",
            };
            // Each key is looked up as a child of the Hotkeys node, so the keys must match the
            // child names exactly, lower-case ones included.
            foreach (var kv in labels) Ui.Text("Label", hints.transform.Find(kv.Key), kv.Value);
            // The boarding hint shows while a boat is in reach.
            hints.EnterBoat.SetActive(false);
            Ui.BindActive(hints.gameObject, hints.IsBoatInRange, hints.EnterBoat);

            var hudView = Ui.Add<UI_HUDInventoryDisabler>(hud.gameObject);
            // The CanvasGroup is added only when missing, so any existing group on the HUD is
            // kept.
            if (!hud.GetComponent<CanvasGroup>()) hud.gameObject.AddComponent<CanvasGroup>();
            GameObject Notice(string name, string text)
            {
                // Notices start inactive, each with one Text child.
                GameObject n = Ui.Node(name, hud, false);
                Ui.Text("Text", n.transform, text);
                return n;
            }
            ProjectAssets.Set(hudView, "fishingSetUnassembledNotifyPanel", Notice("SetNotComplete", "This fishing set is not complete."));
            ProjectAssets.Set(hudView, "menuNotAllowedPromtPanel", Notice("MenuNotAllowed", "The inventory cannot be opened now."));
            // The GearBroken node must already exist under HUD; only its text is added here.
            GameObject gearBroken = hud.Find("GearBroken").gameObject;
            Ui.Text("Text", gearBroken.transform, "Your gear is damaged.");
            ProjectAssets.Set(hudView, "yourGearIsDamaged", gearBroken);
            var ground = Ui.Add<SliderManager>("GroundSetting", hud);
            ground.mainSlider = Ui.Add<Slider>("Slider", ground.transform);
            // The float's depth in metres, down to the lake bed; dragging it sets the depth.
            ground.mainSlider.minValue = 0.1f;
            // The slider ranges from 0.1 to 5.
            ground.mainSlider.maxValue = 5f;
            // Every slider change is written straight into hudView.groundSetting.Value.
            Ui.On(ground.onValueChanged, v => hudView.groundSetting.Value = v);
            ProjectAssets.Set(hudView, "groundSettingSlider", ground);

            Ui.Filled<UI_PlayerStaminaIndicator>("Stamina", hud).gameObject.AddComponent<CanvasGroup>();
            var lureMarker = Ui.Add<UI_AttachmentDistance>("LureMarker", hud);
            lureMarker.gameObject.AddComponent<CanvasGroup>();
            var distance = Ui.Add<BindTextMeshPro>(Ui.Text("Distance", lureMarker.transform).gameObject);
            distance.floatVariable = ProjectAssets.Get<FloatVariable>("AttachmentDistance");
            distance.suffix = " m";
            // With format 0.0 and the suffix, a distance of 12.345 shows as "12.3 m".
            distance.format = "0.0";
            Ui.Add<UI_PlayerPositionText>(Ui.Text("Position", hud).gameObject);
            Ui.Add<UI_ControlsHelpHUD>(Ui.Text("Help", hud,
                "W/S/A/D - Walk, Shift - Run, Space - Jump / climb out, C - Camera, F - Flashlight / boat lights, U - Underwater camera, Z - Zoom, E - Call boat / hold to board or leave, Q - Hold to change seat, 1/2 - Fishing sets").gameObject);
            Ui.Add<UI_DamageIndicatorController>("DamageIndicator", hud);

            // The map: M (isPhonePressed) puts the player's marker on it.
            var marker = Ui.Add<UI_PlayerGeoPoint>("MapMarker", Ui.Add<CustomMaskUI>("MapMask", hud).transform);
            // The marker's scale is doubled on x and z only.
            marker.scale = new Vector3(2f, 1f, 2f);
            Ui.Bind(marker.gameObject, ProjectAssets.Get<BoolVariable>("isPhonePressed"), Ui.Call(marker.UpdatePlayerPosition), Ui.Call());

            // The pause menu, shown while the in-game menu is open: the mouse moves a cursor box, LMB clicks the button under it.
            GameObject pause = Ui.Node("PauseMenu", hud, false);
            var resume = Ui.Add<Button>("Continue", pause.transform);
            resume.gameObject.layer = LayerMask.NameToLayer("UI");
            resume.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(200f, 60f);
            // Positions use the screen size at build time, so a later resize does not move the
            // button or the cursor. The button sits 100 px above the screen centre.
            resume.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f + 100f, 0f);
            resume.targetGraphic = Ui.Add<Image>(resume.gameObject);
            Ui.On(resume.onClick, Ui.Add<UI_ContinueGame>(resume.gameObject).OnButtonClick);
            Ui.Text("Text", resume.transform, "Continue");
            var cursor = Ui.Add<UI_Cursor>("Cursor", pause.transform);
            cursor.speed = 10f;
            cursor.xClamp = new Vector2(0f, Screen.width);
            // The cursor is clamped to the screen's width and height as measured at build time.
            cursor.yClamp = new Vector2(0f, Screen.height);
            cursor.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            cursor.gameObject.AddComponent<BoxCollider2D>().isTrigger = true;
            // The pause menu's active state follows IsInGameMainMenuEnabled.
            Ui.BindActive(hud.gameObject, ProjectAssets.Get<BoolVariable>("IsInGameMainMenuEnabled"), pause);

            // The notice that fades out when the parking spot is taken.
            GameObject occupied = Notice("ParkingOccupied", "The parking spot is occupied.");
            // Unlike the other notices, this one stays active but starts fully transparent.
            // onParkingOccupied runs UI_Enabler.Play on it.
            occupied.SetActive(true);
            occupied.AddComponent<CanvasGroup>().alpha = 0f;
            Ui.Add<EventListenerNoParam>("ParkingListener", hud).AddResponse(ProjectAssets.Get<ScriptableEventNoParam>("onParkingOccupied"), Ui.Call(Ui.Add<UI_Enabler>(occupied).Play));
        }
    }
}
