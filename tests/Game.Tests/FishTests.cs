/*
 * Tests the fish in the map scene with the "Fish" profile, which has a spinning set in slot 1. The
 * tests cover the zone's spawning, refilling and culling, fish movement states, which fish chase
 * or refuse a lure, the bite and fight, landing with keep or release, the inventory's record book
 * and keep net, the boat sonar and debug labels, and the bait and record rules. Fish are read from
 * the scene's FishZoneObject and the rig from the player's gear controller. StartInMap must run
 * before Rig is used, because it sets _gear. The inherited helpers Cast, Bite, Land and Keep bring
 * a test straight to the step it checks, and when a test waits for a condition it steps the engine
 * frame by frame.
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
    /// <summary>The fish in the host's map scene, with a spinning set in the profile's slot 1.</summary>
    public class FishTests : TestGame
    {
        /// <summary>
        /// Set by StartInMap; Rig reads through it on each use, so it follows whichever set is
        /// equipped at that moment.
        /// </summary>
        PlayerFishingGearController _gear;
        FishingSetController Rig => _gear.EquipedFishingSet;
        /// <summary>
        /// The true argument includes inactive objects, so the zone is still found after it has
        /// been culled and deactivated.
        /// </summary>
        static FishZoneObject Zone => Object.FindObjectOfType<FishZoneObject>(true);
        /// <summary>
        /// Where(f =&gt; f) uses Unity's overloaded bool to drop fish that have been destroyed but
        /// are still held in the zone's array.
        /// </summary>
        static FishController[] Fish => Zone.FishControllers.Where(f => f).ToArray();

        void StartInMap()
        {
            StartWithSetInMap(profile: "Fish");
            _gear = MapScene.Player.GetComponent<PlayerFishingGearController>();
        }

        [Fact]
        public void TheZoneFillsWithPresetFishNearThePlayer_RefillsAndIsCulledFarAway()
        {
            StartInMap();
            Assert.Equal(6, Fish.Length);
            // Names look like "Perch(Clone) 1.23kg": the species, Unity's clone suffix and the
            // mass, with masses between 0.05 and 6 kg.
            Assert.All(Fish, f => Assert.Matches(@"^(Perch|Roach|Pike)\(Clone\) [\d.]+kg$", f.name));
            Assert.All(Fish, f => Assert.InRange(f.Mass, 0.05f, 6f));
            // Destroy takes effect at the end of the frame; two frames later the zone is back to
            // six fish.
            Object.Destroy(Fish[0].gameObject);
            Engine.RunFrames(2);
            Assert.Equal(6, Fish.Length);

            // Moving the player 200 m away deactivates the whole zone within half a second.
            MapScene.Player.transform.position = new Vector3(0f, 0.2f, -200f);
            Engine.Run(0.5f);
            Assert.False(Zone.gameObject.activeSelf);
        }

        [Fact]
        public void FishIdleAndPatrolUnderWater()
        {
            StartInMap();
            var start = Fish.Select(f => f.transform.position).ToArray();
            var states = new System.Collections.Generic.HashSet<FishState>();
            // Collects every state seen over 300 frames; with no lure out, only idle and patrol
            // may appear, compared in enum order.
            for (int i = 0; i < 300; i++)
            {
                Engine.Step();
                foreach (FishController f in Fish) states.Add(f.fishState.Value);
            }
            Assert.Equal(new[] { FishState.idle, FishState.patrol }, states.OrderBy(s => s));
            Assert.All(Fish, f => Assert.True(f.inWater && f.transform.position.y < 0f));
            // Pairs each fish with its start by index, which assumes Fish keeps its order and
            // count over the steps; at least one fish must have moved more than 1 m.
            Assert.True(Fish.Select((f, i) => Vector3.Distance(f.transform.position, start[i])).Max() > 1f);
        }

        [Fact]
        public void APerchChasesTheSpinner_APikeRefusesIt()
        {
            StartInMap();
            int refused = 0;
            // Counts every time the game signals that a lure is too large for a fish.
            ProjectAssets.Get<ScriptableEventNoParam>("onLureIsTooLargeForFish").OnRaised += () => refused++;
            Do("key Alpha1", "hold Mouse0 1", "wait 3");
            Lure lure = Rig.AttachedLure;
            // Spawns the second fish 2 m along +z from the lure, facing -z toward it, with a mass
            // of 2 kg.
            var pike = Object.Instantiate(Resources.Load<FishController>("Fish"), lure.transform.position + new Vector3(0f, 0f, 2f), Quaternion.LookRotation(Vector3.back));
            pike.Initialize(Profile.FishDatabase.GetNewInstanceByID(1), null, 2f);
            FishAI chaser = null;
            // Runs until a chaser is found and a refusal has been raised, at most 1500 frames;
            // once a chaser is found it is kept.
            for (int i = 0; i < 1500 && (chaser == null || refused == 0); i++)
            {
                Engine.Step();
                chaser = chaser ?? Fish.Select(f => f.GetComponent<FishAI>()).FirstOrDefault(ai => ai.lure == lure);
            }
            Assert.NotNull(chaser);
            Assert.Equal("Perch", chaser.fishData.FishName);
            Assert.True(refused > 0);
            Assert.Null(pike.GetComponent<FishAI>().lure);
        }

        [Fact]
        public void AFishBitesAndFights_ReelingTiresIt()
        {
            StartInMap();
            Cast();
            FishController fish = Bite();
            // After a bite, the shared currentFightFishObject variable holds this fish's
            // GameObject.
            Assert.Same(fish.gameObject, fish.currentFightFishObject.Value);
            Assert.True(fish.isFightMode);
            Vector3 bitten = fish.transform.position;
            // One second of winding puts the fish in the fight state, raises tension and drains
            // stamina below its full value of 1.
            Do("hold Mouse0 1");
            Assert.Equal(FishState.fight, fish.fishState.Value);
            Assert.True(Rig.Tension > 0f);
            Assert.True(fish.stamina < 1f);
            Do("wait 1");
            // The fish swims more than 1 m sideways, but it stays within the line length plus 0.5
            // m of the rod tip.
            Assert.True(Mathf.Abs(fish.transform.position.x - bitten.x) > 1f);
            Assert.InRange(Vector3.Distance(fish.transform.position, Rig.AttachedRod.RodTipBone.position), 0f, Rig.AttachedLine.LineLength + 0.5f);
        }

        [Fact]
        public void ASecondFishReachingTheTakenLureLetsItGo()
        {
            StartInMap();
            Cast();
            FishController first = Bite();
            Lure lure = Rig.AttachedLure;
            var second = Object.Instantiate(Resources.Load<FishController>("Fish"), lure.transform.position, Quaternion.identity);
            second.Initialize(Profile.FishDatabase.GetNewInstanceByID(0), null, 1f);
            // Shifts the fish by the lure minus the jaw anchor, so its jaw sits exactly at the
            // lure.
            second.transform.position += lure.transform.position - second.JawAnchor.position;
            second.fishState.Value = FishState.patrol;
            FishAI ai = second.GetComponent<FishAI>();
            ai.SetLure(lure);
            ai.SetMovePosition(lure.transform.position);
            // Within 0.1 s the second fish drops the lure and keeps patrolling, while the first
            // fish stays hooked.
            Do("wait 0.1");
            Assert.Equal(FishState.patrol, second.fishState.Value);
            Assert.Null(ai.lure);
            Assert.Same(first, Rig.HookedFish);
        }

        [Fact]
        public void ALandedFishIsWeighed_HoldingKeepPutsItInTheNetPaysAndRecordsIt()
        {
            StartInMap();
            FishController fish = Land();
            float money = Profile.Money;
            string show = Show();
            Assert.Contains($"CatchPanel/FishName/Text2: {fish.FishData.FishName.ToUpper()}", show);
            // Both formats give two decimals, so the catch panel and the scale show the same
            // weight.
            Assert.Contains($"CatchPanel/FishWeight/Text0: {fish.Mass:0.00} kg", show);
            Assert.Contains($"Waga/Weight: {fish.Mass:F2} kg", show);
            Assert.Contains("BuyPanel/Keep/Label", show);

            // Holding the left button for 2.5 s keeps the fish: its object is destroyed, and
            // Unity's bool then gives false.
            Do("hold Mouse0 2.5");
            Assert.False(fish);
            Assert.Equal(State.idle, PlayerState);
            Assert.Equal(fish.Mass, Profile.FishInNet.Single().Weight, 3);
            // Keeping pays ten times the mass, rounded to cents: a fish of 1.234 kg pays 12.34.
            float paid = money + (float)System.Math.Round(10 * fish.Mass, 2);
            Assert.Equal(paid, Profile.Money, 2);
            Assert.Equal(fish.Mass, Profile.FishRecords.Single().Weight, 3);
            Assert.Null(Rig.HookedFish);
            Assert.DoesNotContain("CatchPanel/FishName", Show());
            // One step later the zone has refilled to six fish to replace the kept one.
            Engine.Step();
            Assert.Equal(6, Fish.Length);
            // I opens the menu, which loads the profile from the save: the pay was saved with the fish.
            Do("key I", "wait 3");
            // F gives two decimals, matching the rounded pay.
            Assert.Contains($"Canvas/Header/MoneyBar/Money: {paid:F}$", Show());
        }

        [Fact]
        public void HoldingReleaseThrowsTheFishBack_ItCanBeLandedAgain()
        {
            StartInMap();
            FishController fish = Land();
            Do("hold Mouse1 1");
            // After 1 s of the 2.5 s hold, progress is 1 / 2.5 = 0.4; 1.5 s more completes the
            // release.
            Assert.Matches(@"BuyPanel/Release \[progress\]: 0\.4\d", Show());
            Do("hold Mouse1 1.5", "wait 1");
            Assert.True(fish);
            Assert.Equal(State.idle, PlayerState);
            Assert.Empty(Profile.FishInNet);
            Assert.Null(Rig.HookedFish);
            Assert.Null(fish.currentFightFishObject.Value);
            Assert.Contains(fish.fishState.Value, new[] { FishState.idle, FishState.patrol });
            Assert.True(fish.inWater);
            // The released fish is back in the zone and can be hooked and landed again.
            Assert.Same(fish, Land("wait 0"));
        }

        [Fact]
        public void TheMenuShowsTheRecord_TheKeepNetSellsTheFish()
        {
            Start();
            CreateProfile("Book");
            // Keeps a 1.5 kg fish of ID 0, which the menu then lists as a Perch in both the record
            // book and the keep net.
            Keep(0, 1.5f);
            float money = Profile.Money;
            Do("click Canvas/Panels/Home/Inventory");
            string show = Show();
            Assert.Contains("FishBook/List/Record(Clone)Perch(Clone) [item]: Perch", show);
            Assert.Contains("FishBook/List/Record(Clone)Perch(Clone)/Weight: 1.50 kg", show);
            Assert.Contains("FishNet/List/Fish(Clone)Perch(Clone) [item]: Perch | 1.50$", show);

            // Selling pays 1.50 for 1.5 kg, which is a tenth of what keeping a landed fish pays.
            Do("click Canvas/Panels/Inventory/FishNet/List/Fish(Clone)Perch(Clone)/Sell");
            Assert.Empty(Profile.FishInNet);
            Assert.Equal(money + 1.5f, Profile.Money, 2);
            Assert.Contains("FishNet/Empty: The keep net is empty.", Show());
            // The record outlives the sale.
            Assert.Single(Profile.FishRecords);
        }

        [Fact]
        public void TheBoatsSonarReadsTheDepthAndMarksFish_TheDebugOverlayNamesThem()
        {
            StartInMap();
            Assert.DoesNotContain("[gui]", Show());
            // The debug flag draws a label naming each fish; one step is enough for it to appear.
            ProjectAssets.Get<BoolVariable>("ISeeFishDebug").Value = true;
            Engine.Step();
            Assert.Matches(@"\[gui\]: (Perch|Pike|Roach) [\d.]+kg", Show());
            ProjectAssets.Get<BoolVariable>("ISeeFishDebug").Value = false;

            Assert.DoesNotContain("[sonar mark]", Show());
            MapScene.Player.transform.SetPositionAndRotation(MapWorld.BoatExit, Quaternion.identity);
            // Boards the boat at its exit point and drives it for a few seconds so the sonar
            // screen has readings.
            Do("wait 0.2", "key E", "wait 0.1", "hold E 1.2", "hold W 1", "down A", "hold W 1", "up A", "wait 3");
            string show = Show();
            Assert.Contains("BoatManager/Boat/Sonar(Clone)/Screen/Depth: Depth: 5.0 m", show);
            Assert.Matches(@"Boat/Sonar\(Clone\)/Screen/SonarViewObject pool/FishMark\(Clone\) \[sonar mark\]: x -?[\d.]+, depth [\d.]+", show);
            // A mark that scrolled off the screen goes back to its pool.
            Do("wait 6");
            // FindObjectsByType skips inactive objects, so a mark that was returned to its pool is
            // not checked; every live mark must still be at or beyond its DestroyXPos.
            Assert.All(Object.FindObjectsByType<SonarViewObject>(FindObjectsSortMode.None), m => Assert.True(((RectTransform)m.transform).anchoredPosition.x >= m.DestroyXPos));
        }

        [Fact]
        public void Rules_LuresAndBaits_RecordsOnlyWhenHeavier()
        {
            Start();
            Assert.True(Profile.TryCreateProfile("Rules"));
            FishDatabase db = Profile.FishDatabase;
            // The index in ItemDatabase.Items is the bait ID that CheckBait takes.
            int maggots = Profile.ItemDatabase.Items.IndexOf(Profile.ItemDatabase.Items.First(i => i.name == "Maggots"));
            Assert.True(db.GetNewInstanceByID(2).CheckBait(maggots));
            Assert.False(db.GetNewInstanceByID(1).CheckBait(maggots));

            // Setting the weight to 0.5 leaves the record at 1, so the record does not share this
            // object's weight; only a heavier 1.2 replaces it.
            FishData perch = Keep(0, 1f);
            perch.Weight = 0.5f;
            Profile.CheckFishRecord(perch);
            Assert.Equal(1f, Profile.FishRecords.Single().Weight);
            perch.Weight = 1.2f;
            Profile.CheckFishRecord(perch);
            Assert.Equal(1.2f, Profile.FishRecords.Single().Weight);
        }
    }
}
