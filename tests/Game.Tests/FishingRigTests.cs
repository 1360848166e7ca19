/*
 * Tests the fishing set in the map scene: input reaching the player, equipping and putting sets
 * away, far, precise and float casts, winding under the boat, the fight controls and HUD, worn
 * gear breaking, and the bounds on line length, drag and tension. StartInMap loads the map with a
 * set in slot 1, or a float set when asked, and caches the player's gear controller. Rig reads the
 * currently equipped set from that controller on each use, so Unity's bool on it tells whether
 * anything is equipped. Tests press keys and hold buttons through Do, then check the player state,
 * the rig and the shared SOAP variables read by the HUD and the controls.
 */
using System.Linq;
using GameHost;
using Obvious.Soap;
using SoapCustomVariable;
using UFS3;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The fishing rig in the host's map scene, with a set put into the profile's slot 1.</summary>
    public class FishingRigTests : TestGame
    {
        PlayerFishingGearController _gear;

        FishingSetController Rig => _gear.EquipedFishingSet;

        void StartInMap(bool floatSet = false)
        {
            StartWithSetInMap(floatSet);
            _gear = MapScene.Player.GetComponent<PlayerFishingGearController>();
        }

        /// <summary>
        /// This is a straight-line distance that includes height, not a horizontal one.
        /// </summary>
        float DistanceOut => Vector3.Distance(MapScene.Player.transform.position, Rig.AttachedLure.transform.position);

        [Fact]
        public void KeysAndMouseDriveThePlayer_NotWhileTheInventoryIsOpen()
        {
            StartInMap();
            Do("down W");
            // W sets the y component of the shared movement direction to 1.
            Assert.Equal(1f, ProjectAssets.Get<Vector2Variable>("MovementDirection").Value.y);
            Do("up W");

            // While the inventory is open, Alpha1 equips nothing and the left button never sets
            // the pressed flag.
            Do("key I", "wait 0.5", "key Alpha1", "down Mouse0");
            Assert.Contains("Canvas/Panels [panel]: Inventory", Show());
            Assert.False(Rig);
            Assert.False(ProjectAssets.Get<BoolVariable>("IsLeftMouseButtonPressed").Value);

            // After leaving through Back and Continue, Alpha1 equips the set again.
            Do("up Mouse0", "click Canvas/Panels/Inventory/Back", "click Canvas/Panels/Home/Continue", "wait 0.5", "key Alpha1");
            Assert.True(Rig);
        }

        [Fact]
        public void UnderTheMenuUDoesNotTurnTheCamera()
        {
            StartInMap();
            Cast();
            // Escape opens the menu, and U pressed under it leaves the camera on the first-person
            // view.
            Do("key Escape", "wait 0.5", "key U");
            Assert.Contains("MainCamera [camera]: FPPCamera", Show());
        }

        [Fact]
        public void EquipsAndPutsAwayTheSet_RefusesAnIncompleteOne()
        {
            StartInMap();
            Do("key Alpha1");
            Assert.True(Rig);
            Assert.True(_gear.IsEquipped.Value);
            // The equipped set is parented under RodRoot, and its rod carries a Reel among its
            // children.
            Assert.Equal("RodRoot", Rig.transform.parent.name);
            Assert.NotNull(Rig.AttachedRod.GetComponentInChildren<Reel>());

            Do("key Alpha1");
            Assert.False(Rig);
            Assert.False(_gear.IsEquipped.Value);

            // Slot 2 holds an incomplete set: a warning is shown and nothing is equipped.
            Do("key Alpha2");
            Assert.Contains("HUD/SetNotComplete/Text: This fishing set is not complete.", Show());
            Assert.False(Rig);
        }

        [Fact]
        public void FarCastThrowsTheLureIntoTheWater()
        {
            StartInMap();
            Do("key Alpha1", "down Mouse0", "wait 0.5");
            Assert.Equal(State.casting, PlayerState);
            // After half a second of charging, the fill's first decimal is between 1 and 9.
            Assert.Matches(@"HUD/CastPower/Meter/Bar \[fill\]: 0\.[1-9]", Show());
            Do("wait 0.5", "up Mouse0");
            // Releasing after a one-second charge gives a throw distance above 10.
            Assert.True(ProjectAssets.Get<FloatVariable>("ThrowDistance").Value > 10f);
            Do("wait 3");
            Assert.Equal(State.fishing, PlayerState);
            Assert.True(Rig.AttachedLure.isInWater);
            Assert.True(DistanceOut > 5f);
            Assert.True(Rig.AttachedLine.LineLength > 5f);
            // Holding Q for 1.5 s cuts the line, and the power meter is gone.
            Do("hold Q 1.5");
            Assert.DoesNotContain("CastPower/Meter", Show());
        }

        [Fact]
        public void AFloatSetCastsItsBobber_WhichFloatsWithTheHookBelow()
        {
            StartInMap(floatSet: true);
            Cast();
            Do("wait 5");
            Vector3 bobber = Rig.attachedBobber.transform.position;
            // The bobber floats near the surface, more than 3 m ahead along z, with the hook at
            // least 0.3 m under it.
            Assert.InRange(bobber.y, -0.3f, 0.2f);
            Assert.True(bobber.z > 3f);
            Assert.True(Rig.AttachedLure.transform.position.y < bobber.y - 0.3f);
        }

        [Fact]
        public void PreciseCastAimsWhereTheViewLooks_ThenThrowsToTheTarget()
        {
            StartInMap();
            // The right button enters precise aiming and the mouse moves the view; a left click
            // then throws to the target, more than 15 m out.
            Do("key Alpha1", "key Mouse1", "mouse 0 30");
            Assert.Equal(State.preciseCastIdle, PlayerState);
            Do("key Mouse0", "wait 2.5");
            Assert.Equal(State.fishing, PlayerState);
            Assert.True(DistanceOut > 15f);
        }

        [Fact]
        public void ALureWoundInUnderTheBoatIsFreeAgainPastIt()
        {
            StartInMap();
            MapScene.Player.transform.SetPositionAndRotation(MapWorld.BoatExit, Quaternion.identity);
            // E boards the boat before the cast.
            Do("wait 0.2", "key E", "wait 0.1");
            Cast();
            Lure lure = Rig.AttachedLure;
            Do("down Mouse0");
            // Winds until the lure's z is at most 0.8, next to or under the boat, for at most 100
            // × 0.05 s = 5 s.
            for (int i = 0; i < 100 && lure.transform.position.z > 0.8f; i++) Do("wait 0.05");
            Do("up Mouse0", "wait 0.5");
            // Once winding stops, the lure must be back in the water and not stuck on the ground.
            Assert.True(lure.isInWater);
            Assert.False(lure.isGrounded);
        }

        [Fact]
        public void WindingWithTheRodLiftedInAFight_TheWheelSetsTheDragShare_TheHudShowsThem()
        {
            StartInMap();
            Cast();
            Bite();
            float line = Rig.AttachedLine.LineLength;
            // Both buttons held for 1 s lift the rod (pull above 0.5) and wind in more than 0.5 m
            // of line.
            Do("down Mouse0", "down Mouse1", "wait 1");
            Assert.True(Rig.rodPullValue > 0.5f);
            Do("up Mouse1", "up Mouse0");
            Assert.True(Rig.AttachedLine.LineLength < line - 0.5f);

            // Ten scroll steps leave the drag at 0.65, mirrored in the shared variable and shown
            // as 65%.
            Do("scroll 10");
            Assert.Equal(0.65f, Rig.DragSetting, 3);
            Assert.Equal(Rig.DragSetting, ProjectAssets.Get<FloatVariable>("DragSetting").Value);
            string show = Show();
            Assert.Contains("HUD/DragNotify/percentText: 65%", show);
            // The HUD writes the line length with one decimal.
            Assert.Contains($"HUD/Reel/_LineLengthText: {Rig.AttachedLine.LineLength:F1}m /", show);
        }

        [Fact]
        public void TheReelDialStartsAtTheLineAlreadyOut()
        {
            Start();
            CreateProfile("Rig");
            // The 3 m of line is set before entering the map, and the dial is read before any
            // winding.
            Do("set lineLength 3", "click Canvas/Panels/Home/Play", "click Canvas/Panels/Play/Chapters/Lake/Play", "wait 1");
            Assert.Equal(180f, Commands.Find("Map/HUD/Reel/_RotatorParent").transform.localEulerAngles.z, 0);
        }

        [Fact]
        public void WoundInGoesBackToIdle_EvenWithTheButtonHeld_HoldingQCutsTheLine()
        {
            StartInMap();
            Cast();
            // Six seconds of winding bring the line to its 0.5 m minimum, and the state drops to
            // idle although the button is still held.
            Do("hold Mouse0 6");
            Assert.Equal(State.idle, PlayerState);
            Assert.Equal(0.5f, Rig.AttachedLine.LineLength);

            Do("hold Mouse0 1", "wait 3");
            Assert.Equal(State.fishing, PlayerState);
            // Cutting with Q also resets the line to 0.5 m.
            Do("hold Q 1.5");
            Assert.Equal(State.idle, PlayerState);
            Assert.Equal(0.5f, Rig.AttachedLine.LineLength);
        }

        [Fact]
        public void GearWornOutByAHeavyFishWhileWindingBreaks_PartsGoBackToTheInventory()
        {
            StartInMap();
            // The float rod wears past 2 kg; the wobbler is the lure the zone's pike takes.
            FishingSetData set = Profile.FishingSets[0];
            // Instantiate copies the ScriptableObjects, so wear applied during the test changes
            // the copies and not the database's items.
            set.Rod = Object.Instantiate(Profile.ItemDatabase.Items.OfType<RodData>().Last());
            set.Lure = Object.Instantiate(Profile.ItemDatabase.Items.OfType<LureData>().Last());
            Do("wait 2");
            Cast();
            Assert.Equal("Pike", Bite().FishData.FishName);
            int warnings = 0;
            // Counts the damage events; exactly one must follow the break.
            ProjectAssets.Get<ScriptableEventNoParam>("onGearDamaged").OnRaised += () => warnings++;

            // Two hundred scroll steps push the drag to its upper bound of 1 before winding
            // against the heavy fish.
            Do("scroll 200", "hold Mouse0 6");
            Assert.False(Rig);
            Assert.Equal(1, warnings);
            Assert.Contains("HUD/GearBroken/Text: Your gear is damaged.", Show());
            Assert.Equal(State.idle, PlayerState);
            // The broken set's four parts return to the inventory, and the same count is written
            // to Rig.sav through ES3.
            Assert.Equal(4, Profile.Inventory.Count);
            Assert.True(Profile.Inventory.OfType<RodData>().Single().Durabilty < 1f);
            Assert.Null(Profile.FishingSets[0].Rod);
            Assert.Equal(4, ES3.Load<System.Collections.Generic.List<object>>("Inventory", "Rig.sav").Count);
            // The player can walk again once the gear has broken.
            Do("hold W 0.5");
            Assert.True(MapScene.Player.transform.position.z > -1.5f);
            Do("wait 6");
            Assert.DoesNotContain("gear is damaged", Show());
        }

        [Fact]
        public void Rules_LineLengthDragAndTensionStayWithinTheirBounds()
        {
            StartInMap();
            Cast();
            // Line length is clamped to 0.5 to 100: -5 gives 0.5 and 1000 gives 100.
            Rig.SetLineLength(-5f);
            Assert.Equal(0.5f, Rig.AttachedLine.LineLength);
            Rig.SetLineLength(1000f);
            Assert.Equal(100f, Rig.AttachedLine.LineLength);

            // Drag is clamped to 0 to 1.
            Rig.AddDrag(100f);
            Assert.Equal(1f, Rig.DragSetting);
            Rig.AddDrag(-100f);
            Assert.Equal(0f, Rig.DragSetting);

            // Sets the line to the exact tip-to-lure distance before the bite.
            Rig.SetLineLength(Vector3.Distance(Rig.AttachedRod.RodTipBone.position, Rig.AttachedLure.transform.position));
            Bite();
            Rig.AddDrag(0.05f);
            float line = Rig.AttachedLine.LineLength;
            Do("wait 1");
            // With the drag at 0.05, one second of fight leaves tension at 0.2, lets the fish take
            // line out, and does not wear the rod.
            Assert.Equal(0.2f, Rig.Tension, 3);
            Assert.True(Rig.AttachedLine.LineLength > line);
            Assert.Equal(1f, Profile.FishingSets[0].Rod.Durabilty);
        }
    }
}
