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
    /// <summary>F1–F7: the fishing rig in the host's map scene, with a set put into the profile's slot 1.</summary>
    public class FishingRigTests : TestGame
    {
        PlayerFishingGearController _gear;

        FishingSetController Rig => _gear.EquipedFishingSet;
        static State PlayerState => ProjectAssets.Get<FSMVariable>("PlayerState").Value;

        void StartInMap(bool floatSet = false)
        {
            StartWithSetInMap(floatSet);
            _gear = MapScene.Player.GetComponent<PlayerFishingGearController>();
        }

        void Cast()
        {
            Do("key Alpha1", "hold Mouse0 1", "wait 3");
            Assert.Equal(State.fishing, PlayerState);
        }

        float DistanceOut => Vector3.Distance(MapScene.Player.transform.position, Rig.AttachedLure.transform.position);

        [Fact]
        public void F1_KeysAndMouseDriveThePlayer_NotWhileTheInventoryIsOpen()
        {
            StartInMap();
            Do("down W");
            Assert.Equal(1f, ProjectAssets.Get<Vector2Variable>("MovementDirection").Value.y);
            Do("up W");

            ProjectAssets.Get<BoolVariable>("IsInventoryEnabled").Value = true;
            Do("key Alpha1", "down Mouse0");
            Assert.False(Rig);
            Assert.False(ProjectAssets.Get<BoolVariable>("IsLeftMouseButtonPressed").Value);

            ProjectAssets.Get<BoolVariable>("IsInventoryEnabled").Value = false;
            Do("up Mouse0", "key Alpha1");
            Assert.True(Rig);
        }

        [Fact]
        public void F2_EquipsAndPutsAwayTheSet_RefusesAnIncompleteOne()
        {
            StartInMap();
            Do("key Alpha1");
            Assert.True(Rig);
            Assert.True(_gear.IsEquipped.Value);
            Assert.Equal("RodRoot", Rig.transform.parent.name);
            Assert.NotNull(Rig.AttachedRod.GetComponentInChildren<Reel>());

            Do("key Alpha1");
            Assert.False(Rig);
            Assert.False(_gear.IsEquipped.Value);

            int refused = 0;
            _gear.OnFishingSetNotArmed.OnRaised += _ => refused++;
            Do("key Alpha2");
            Assert.Equal(1, refused);
            Assert.False(Rig);
        }

        [Fact]
        public void F3_FarCastThrowsTheLureIntoTheWater()
        {
            StartInMap();
            Do("key Alpha1", "down Mouse0", "wait 0.5");
            Assert.Equal(State.casting, PlayerState);
            Do("wait 0.5", "up Mouse0");
            Assert.True(ProjectAssets.Get<FloatVariable>("ThrowDistance").Value > 10f);
            Do("wait 3");
            Assert.Equal(State.fishing, PlayerState);
            Assert.True(Rig.AttachedLure.isInWater);
            Assert.True(DistanceOut > 5f);
            Assert.True(Rig.AttachedLine.LineLength > 5f);
        }

        [Fact]
        public void F3_AFloatSetCastsItsBobber_WhichFloatsWithTheHookBelow()
        {
            StartInMap(floatSet: true);
            Cast();
            Do("wait 5");
            Vector3 bobber = Rig.attachedBobber.transform.position;
            Assert.InRange(bobber.y, -0.3f, 0.2f);
            Assert.True(bobber.z > 3f);
            Assert.True(Rig.AttachedLure.transform.position.y < bobber.y - 0.3f);
        }

        [Fact]
        public void F4_PreciseCastAimsThenThrowsToTheTarget()
        {
            StartInMap();
            Do("key Alpha1", "key Mouse1");
            Assert.Equal(State.preciseCastIdle, PlayerState);
            Do("key Mouse0", "wait 2.5");
            Assert.Equal(State.fishing, PlayerState);
            Assert.True(DistanceOut > 3f);
        }

        [Fact]
        public void F5_WindingShortensTheLine_TheWheelSetsTheDrag_TheHudShowsThem()
        {
            StartInMap();
            Cast();
            float line = Rig.AttachedLine.LineLength;
            Do("hold Mouse0 0.5");
            Assert.True(Rig.AttachedLine.LineLength < line - 0.5f);

            float drag = Rig.DragSetting;
            Do("scroll 50");
            Assert.Equal(drag + 0.75f, Rig.DragSetting, 3);
            Assert.Equal(Rig.DragSetting, ProjectAssets.Get<FloatVariable>("DragSetting").Value);
            Assert.Contains($"HUD/Reel/_LineLengthText: {Rig.AttachedLine.LineLength:F1}m /", Show());
        }

        [Fact]
        public void F6_WoundInGoesBackToIdle_HoldingQCutsTheLine()
        {
            StartInMap();
            Cast();
            Do("down Mouse0");
            for (int i = 0; i < 500 && PlayerState != State.idle; i++) Engine.Step();
            Do("up Mouse0");
            Assert.Equal(State.idle, PlayerState);
            Assert.Equal(0.5f, Rig.AttachedLine.LineLength);

            Do("hold Mouse0 1", "wait 3");
            Assert.Equal(State.fishing, PlayerState);
            Do("hold Q 1.5");
            Assert.Equal(State.idle, PlayerState);
            Assert.Equal(0.5f, Rig.AttachedLine.LineLength);
        }

        [Fact]
        public void F7_GearWornOutByAHeavyFishBreaks_PartsGoBackToTheInventory()
        {
            StartInMap();
            Cast();
            FishController fish = HookFish(10f);
            Assert.Same(fish, Rig.HookedFish);
            Assert.Equal(State.fight, PlayerState);
            int warnings = 0;
            ProjectAssets.Get<ScriptableEventNoParam>("onGearDamaged").OnRaised += () => warnings++;

            Do("scroll 1000", "wait 6");
            Assert.False(Rig);
            Assert.Equal(1, warnings);
            Assert.Equal(State.idle, PlayerState);
            Assert.Equal(4, Profile.Inventory.Count);
            Assert.True(Profile.Inventory.OfType<RodData>().Single().Durabilty < 1f);
            Assert.Null(Profile.FishingSets[0].Rod);
            Assert.Equal(4, ES3.Load<System.Collections.Generic.List<object>>("Inventory", "Rig.sav").Count);
        }

        /// <summary>A fish of the given mass takes the lure where it lies.</summary>
        FishController HookFish(float mass)
        {
            Vector3 at = Rig.AttachedLure.transform.position;
            FishController fish = Object.Instantiate(Resources.Load<FishController>("Fish"), at, Quaternion.identity);
            fish.Initialize(Profile.FishDatabase.GetNewInstanceByID(1), null, mass);
            fish.AttachLure(Rig.AttachedLure.RBody);
            Engine.Step();
            return fish;
        }

        [Fact]
        public void Rules_LineLengthDragAndTensionStayWithinTheirBounds()
        {
            StartInMap();
            Cast();
            Rig.SetLineLength(-5f);
            Assert.Equal(0.5f, Rig.AttachedLine.LineLength);
            Rig.SetLineLength(1000f);
            Assert.Equal(100f, Rig.AttachedLine.LineLength);

            ReelData reel = Profile.FishingSets[0].Reel;
            Rig.AddDrag(100f);
            Assert.Equal(reel.MaxDrag, Rig.DragSetting);
            Rig.AddDrag(-100f);
            Assert.Equal(0f, Rig.DragSetting);

            Rig.SetLineLength(Vector3.Distance(Rig.AttachedRod.RodTipBone.position, Rig.AttachedLure.transform.position));
            HookFish(2f);
            Rig.AddDrag(1f);
            float line = Rig.AttachedLine.LineLength;
            Do("wait 1");
            Assert.Equal(1f, Rig.Tension, 3);
            Assert.True(Rig.AttachedLine.LineLength > line);
            Assert.Equal(1f, Profile.FishingSets[0].Rod.Durabilty);
        }
    }
}
