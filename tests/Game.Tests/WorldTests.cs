/*
 * Plays the map scene with keys and mouse input sent through Do, checking the player's position,
 * its state and the scene's variables. StartInMap creates a profile, loads the map and runs it for
 * half a second before any input. PlaceAt moves and turns the player, then runs 0.2 s so the
 * change settles before the next step. Positions are compared with MapWorld's boat exit and
 * parking points and with fixed map coordinates.
 */
using GameHost;
using Obvious.Soap;
using SoapCustomVariable;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player in the host's map scene: walking, swimming, the boat, the play area, cameras, light, HUD.</summary>
    public class WorldTests : TestGame
    {
        static Transform Player => MapScene.Player.transform;

        void StartInMap()
        {
            Start();
            Assert.True(Profile.TryCreateProfile("World"));
            SceneManager.LoadScene(MapScene.Name);
            Engine.Run(0.5f);
        }

        void PlaceAt(Vector3 position, float yaw)
        {
            Player.SetPositionAndRotation(position, Quaternion.Euler(0f, yaw, 0f));
            Engine.Run(0.2f);
        }

        [Fact]
        public void WalksRunsJumpsSwimsAndClimbsOut()
        {
            StartInMap();
            float z = Player.position.z;
            Do("down W");
            Assert.Equal(State.move, PlayerState);
            Do("wait 0.2", "up W");
            float walked = Player.position.z - z;
            // 0.2 s of W must cover more than 0.3 m forward. Holding LeftShift with S must then
            // cover more than 1.5 times that distance backward and end idle after release.
            Assert.True(walked > 0.3f, $"walked {walked}");
            z = Player.position.z;
            Do("down LeftShift", "down S", "wait 0.2", "up S", "up LeftShift");
            Assert.True(z - Player.position.z > walked * 1.5f, "running is faster");
            Assert.Equal(State.idle, PlayerState);

            Do("down Space", "wait 0.3");
            Assert.True(Player.position.y > 0.5f);
            Do("up Space", "wait 1.5");
            // The jump lifts the player above 0.5, and after landing it stands at 0.2, to two
            // decimals.
            Assert.Equal(0.2f, Player.position.y, 2);

            // Off the shore into the lake: the player swims, and climbs out at the edge.
            Do("hold W 2", "wait 2");
            // While swimming, the player stays above −1.
            Assert.Equal(State.swiming, PlayerState);
            Assert.True(Player.position.y > -1f);
            Player.rotation = Quaternion.Euler(0f, 180f, 0f);
            // Placed 0.3 m out and facing 180°, leaving the water is allowed, and Space brings the
            // player out idle and above 0.
            PlaceAt(new Vector3(0f, Player.position.y, 0.3f), 180f);
            Assert.True(ProjectAssets.Get<BoolVariable>("IsLeaveWaterPossible").Value);
            Do("key Space");
            Assert.Equal(State.idle, PlayerState);
            Assert.True(Player.position.y > 0f);

            // With the fly-mode flag on, holding Space enters the debug fly state and rises.
            ProjectAssets.Get<BoolVariable>("IsFlyModeEnabled").Value = true;
            Do("hold Space 1");
            Assert.Equal(State.flyModeDebug, PlayerState);
            Assert.True(Player.position.y > 0.5f);
        }

        [Fact]
        public void CallsTheBoat_BoardsDrivesChangesSeatAndLeaves()
        {
            StartInMap();
            // From BoatExit the boat is within spawn range, and E brings it to BoatParking.
            PlaceAt(MapWorld.BoatExit, 0f);
            Assert.True(ProjectAssets.Get<BoolVariable>("IsBoatSpawnInRange").Value);
            Do("key E", "wait 0.1");
            var boat = Object.FindObjectOfType<BoatController>();
            Assert.Equal(MapWorld.BoatParking, boat.transform.position);
            Assert.True(ProjectAssets.Get<BoolVariable>("IsBoatInRange").Value);

            // Holding E for 1.2 s boards: the state is vehicle and the player is parented to the
            // boat, so the two move together; F turns on the boat lights.
            Do("hold E 1.2");
            Assert.Equal(State.vehicle, PlayerState);
            Assert.Equal(boat.transform, Player.parent);
            Do("key F");
            Assert.True(boat.transform.Find("boat lights root").gameObject.activeSelf);

            Do("hold W 2");
            Assert.True(boat.transform.position.z > MapWorld.BoatParking.z + 1f);
            Assert.True(Player.position.z > MapWorld.BoatParking.z + 1f);
            // With the in-game menu open, W leaves the ship controller's throttle at 0; Continue
            // then returns to the boat.
            Do("key Escape", "wait 0.5");
            Do("down W", "wait 0.5");
            Assert.Equal(0f, boat.GetComponent<NWH.DWP2.ShipController.AdvancedShipController>().input.Throttle);
            Do("up W");
            Do("click Canvas/Panels/Home/Continue", "wait 0.2");

            // Q switches to fishing from the boat. Holding E leaves it, unparenting the player
            // within 1 cm of BoatExit.
            Do("hold Q 1.2");
            Assert.Equal(State.vehicleFishing, PlayerState);
            Do("hold E 1.2");
            Assert.Equal(State.idle, PlayerState);
            Assert.Null(Player.parent);
            Assert.True(Vector3.Distance(MapWorld.BoatExit, Player.position) < 0.01f);
        }

        [Fact]
        public void TheEmptyBoatStaysWhileThePlayerWalks()
        {
            StartInMap();
            PlaceAt(MapWorld.BoatExit, 0f);
            // Walking off after calling the boat leaves it parked. After boarding, leaving,
            // walking away and back, and boarding again, the boat's z still matches the parking
            // spot to two decimals.
            Do("key E", "wait 0.1", "hold S 0.3");
            var boat = Object.FindObjectOfType<BoatController>().transform;
            Assert.Equal(MapWorld.BoatParking, boat.position);
            Do("hold W 0.3", "hold E 1.2", "hold E 1.2", "hold S 1", "hold W 1", "hold E 1.2");
            Assert.Equal(State.vehicle, PlayerState);
            Assert.Equal(MapWorld.BoatParking.z, boat.position.z, 2);
        }

        [Fact]
        public void AnOccupiedParkingSpotRefusesTheBoat()
        {
            StartInMap();
            PlaceAt(MapWorld.BoatExit, 0f);
            Do("key E", "wait 0.1");
            var boat = Object.FindObjectOfType<BoatController>().transform;
            // Still on the spot, but out of the player's sight, so E calls the boat again.
            boat.position += Vector3.right * 1.5f;
            Do("wait 0.1");
            Assert.DoesNotContain("The parking spot is occupied.", Show());
            Do("key E", "wait 0.1");
            // The second E leaves the boat where it was and shows the occupied message, which is
            // gone after 5 s.
            Assert.Equal(MapWorld.BoatParking + Vector3.right * 1.5f, boat.position);
            Assert.Contains("The parking spot is occupied.", Show());
            Do("wait 5");
            Assert.DoesNotContain("The parking spot is occupied.", Show());

            // A spot scaled to twice its size counts its whole box: the boat 3 m aside is still on it.
            ProjectAssets.Get<GameObjectVariable>("BoatParking").Value.transform.localScale = Vector3.one * 2f;
            boat.position = MapWorld.BoatParking + Vector3.right * 3f;
            Do("wait 0.1", "key E", "wait 0.1");
            Assert.Equal(MapWorld.BoatParking + Vector3.right * 3f, boat.position);
            Assert.Contains("The parking spot is occupied.", Show());
        }

        [Fact]
        public void TheRightHandAloneBringsInTheFullBodyIK()
        {
            StartInMap();
            Player.GetComponentInChildren<PlayerIK>().SetBipedRightHandIK(true);
            // After 1.2 s, the full-body IK weight has reached 1.
            Engine.Run(1.2f);
            Assert.Equal(1f, Player.GetComponentInChildren<RootMotion.FinalIK.FullBodyBipedIK>().solver.IKPositionWeight);
        }

        [Fact]
        public void LeavingTheAreaBringsThePlayerBackAfter5s()
        {
            StartInMap();
            // Starting from z −14 and facing 180°, 3 s of W carries the player past −19. Within 5
            // s the player is back past −16.
            PlaceAt(new Vector3(0f, 0.2f, -14f), 180f);
            Do("down W", "wait 3", "up W");
            float outside = Player.position.z;
            Assert.True(outside < -19f);
            Do("wait 5");
            Assert.True(Player.position.z > -16f, $"back at {Player.position.z}");
        }

        [Fact]
        public void OnlyThePlaceableItemIsUsed()
        {
            StartInMap();
            var log = new System.Collections.Generic.List<string>();
            Debug.Sink = (type, message) => log.Add(message);
            Do("key Escape", "wait 0.2", "click Canvas/Panels/Home/Bag", "rclick Canvas/Panels/Bag/Case/Hook 10");
            // Right-clicking Hook 10 only logs "Empty event on baseitemdata" and creates no tent.
            Assert.Contains("Empty event on baseitemdata", log);
            Assert.Null(Object.FindFirstObjectByType<TentController>());
        }

        [Fact]
        public void ATentUsedFromTheBagIsPlacedWithF_TeleportLeadsBackToIt()
        {
            StartInMap();
            // The tent used from the bag is carried as a child of the player until it is placed.
            Do("key Escape", "wait 0.2", "click Canvas/Panels/Home/Bag", "rclick Canvas/Panels/Bag/Case/Tent");
            Do("click Canvas/Panels/Bag/Back", "click Canvas/Panels/Home/Continue", "wait 0.2");
            TentController tent = Object.FindFirstObjectByType<TentController>();
            Assert.Same(Player, tent.transform.parent);
            // A rock under the tent's side, off the aim: F is refused until it is gone.
            Do("mouse 0 -70", "wait 0.2");
            var rock = new GameObject("Rock") { layer = LayerMask.NameToLayer("Terrain") };
            rock.transform.position = tent.transform.position + new Vector3(0.4f, 0.5f, 0f);
            rock.AddComponent<BoxCollider>().size = new Vector3(0.2f, 1f, 0.2f);
            Do("wait 0.1", "key F");
            Assert.Same(Player, tent.transform.parent);
            // Object.Destroy takes effect at the end of the frame, so the 0.1 s wait comes before
            // the second F.
            Object.Destroy(rock);
            Do("wait 0.1", "key F");
            Assert.Null(tent.transform.parent);
            // Once placed, the tent has no parent and rests at 0.2, to two decimals.
            Assert.Equal(0.2f, tent.transform.position.y, 2);

            PlaceAt(new Vector3(5f, 0.2f, -8f), 0f);
            // From (5, 0.2, −8), the teleport lands on the tent's spawnerPoint within 1 cm.
            Do("click Map/HUD/TeleportToTent");
            Assert.True(Vector3.Distance(Player.position, tent.spawnerPoint.position) < 0.01f);
        }

        [Fact]
        public void CameraSwitchesBetweenFirstAndThirdPerson()
        {
            StartInMap();
            Assert.Equal(CameraViewType.FPP, ProjectAssets.Get<CameraViewTypeVariable>("CameraViewType").Value);
            // First person starts with the head model hidden.
            Assert.False(Player.Find("Model/Head").gameObject.activeSelf);
            Do("key C");
            Assert.Equal(CameraViewType.TPP, ProjectAssets.Get<CameraViewTypeVariable>("CameraViewType").Value);
            Assert.True(Player.Find("Model/Head").gameObject.activeSelf);
            // In third person, the camera renders every layer and sits more than 1 m back on z and
            // more than 2 m above the player. Back in first person, it renders everything except
            // "Water Reflections".
            Assert.Equal(~0, Camera.main.cullingMask);
            Vector3 eye = Camera.main.transform.position - Player.position;
            Assert.True(eye.z < -1f && eye.y > 2f, $"camera at {eye} from the player");
            Do("key C");
            Assert.Equal(~LayerMask.GetMask("Water Reflections"), Camera.main.cullingMask);
        }

        [Fact]
        public void UWatchesTheLureUnderwater_ZZoomsOnTheBobber()
        {
            StartWithSetInMap(floatSet: true);
            // Alpha1 takes the float set, a 1 s hold of Mouse0 casts, and 4 s pass before the
            // fishing state is checked. U toggles the underwater camera, holding Z shows
            // BobberCamera, and releasing Z returns to FPPCamera.
            Do("key Alpha1", "hold Mouse0 1", "wait 4");
            Assert.Equal(State.fishing, PlayerState);
            var brain = Object.FindFirstObjectByType<Cinemachine.CinemachineBrain>();
            Do("key U");
            Assert.Equal("UnderwaterCamera", brain.ActiveVirtualCamera.VirtualCameraGameObject.name);
            Do("key U", "down Z", "wait 0.1");
            Assert.Equal("BobberCamera", brain.ActiveVirtualCamera.VirtualCameraGameObject.name);
            Do("up Z", "wait 0.1");
            Assert.Equal("FPPCamera", brain.ActiveVirtualCamera.VirtualCameraGameObject.name);
        }

        [Fact]
        public void FlashlightTogglesAndALandingStepSounds()
        {
            StartInMap();
            var light = Player.Find("Flashlight").GetComponent<Light>();
            Do("key F");
            Assert.True(light.enabled);
            Do("key F");
            Assert.False(light.enabled);

            Do("down Space", "wait 0.2", "up Space", "wait 1.5");
            // A landing at the start plays the sand footstep; at z −20 it plays grass.
            Assert.Contains("Map/Player [sound]: Footstep Sand", Show());
            PlaceAt(new Vector3(0f, 0.2f, -20f), 0f);
            Do("down Space", "wait 0.2", "up Space", "wait 1.5");
            Assert.Contains("Map/Player [sound]: Footstep Grass", Show());
        }

        [Fact]
        public void HotkeyHintsFollowTheStateAndF1ShowsTheHelp()
        {
            StartInMap();
            string hud = Show();
            // On foot, the set 1 and F1 hints show and the boat hints don't; F1 adds the controls
            // list.
            Assert.Contains("1 - Fishing set 1", hud);
            Assert.DoesNotContain("Hold E - Leave boat", hud);
            Assert.DoesNotContain("Hold E - Board", hud);
            Assert.Contains("F1 - Controls", hud);
            Do("key F1");
            Assert.Contains("W/S/A/D - Walk", Show());

            PlaceAt(MapWorld.BoatExit, 0f);
            Do("key E", "wait 0.1");
            Assert.Contains("Hold E - Board", Show());
            Do("hold E 1.2");
            hud = Show();
            // Aboard, the leave and lights hints replace the set 1 hint; on failure, the message
            // carries the state and the HUD text.
            Assert.True(hud.Contains("Hold E - Leave boat"), PlayerState + hud);
            Assert.Contains("F - Lights", hud);
            Assert.DoesNotContain("1 - Fishing set 1", hud);
        }

        [Fact]
        public void TheLureMarkerFollowsTheLure_TheGroundSliderSetsTheFloatsDepth()
        {
            StartWithSetInMap(floatSet: true);
            // Ground setting 2 puts the bobber 2 m above the lure after the cast, to one decimal.
            // The marker must sit 35 units above the lure's screen point, within 1. Its label
            // shows the rod-tip-to-lure distance with one decimal.
            Do("key Alpha1", "slide Map/HUD/GroundSetting 2", "hold Mouse0 1", "wait 4");
            FishingSetController set = Player.GetComponent<PlayerFishingGearController>().EquipedFishingSet;
            Vector3 lure = set.AttachedLure.transform.position;
            Assert.Equal(2f, set.attachedBobber.transform.position.y - lure.y, 1);
            Vector3 marker = Commands.Find("Map/HUD/LureMarker").transform.position - Camera.main.WorldToScreenPoint(lure);
            Assert.True(Vector3.Distance(Vector3.up * 35f, marker) < 1f, $"marker off by {marker}");
            Assert.Contains($"LureMarker/Distance: {Vector3.Distance(set.AttachedRod.RodTipBone.position, lure):0.0} m", Show());
        }

        [Fact]
        public void MPutsThePlayerOnTheMap()
        {
            StartInMap();
            Player.position = new Vector3(3f, 0.2f, -4f);
            // The player at x 3, z −4 gives the marker (6, −8), twice the world x and z, to one
            // decimal.
            Do("key M");
            Vector2 marker = Commands.Find("Map/HUD/MapMask/MapMarker").GetComponent<RectTransform>().anchoredPosition;
            Assert.Equal(6f, marker.x, 1);
            Assert.Equal(-8f, marker.y, 1);
        }

        [Fact]
        public void ThePauseCursorClicksOnlyTheButtonItIsOver()
        {
            StartInMap();
            BoolVariable menu = ProjectAssets.Get<BoolVariable>("IsInGameMainMenuEnabled");
            // Escape opens the menu. A click, a move up 10 and back, and another click leave it
            // open. After a move up 10, the click closes it and removes the pause menu.
            Do("key Escape", "wait 0.5", "key Mouse0", "mouse 0 10", "mouse 0 -10", "key Mouse0");
            Assert.True(menu.Value);
            Do("mouse 0 10", "key Mouse0", "wait 0.5");
            Assert.False(menu.Value);
            Assert.Null(Commands.Find("Map/HUD/PauseMenu"));
        }
    }
}
