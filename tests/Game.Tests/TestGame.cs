using System;
using System.IO;
using GameHost;
using SoapCustomVariable;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the game through the host in a fresh save folder, and drives it with the host's commands.</summary>
    public abstract class TestGame : IDisposable
    {
        protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

        protected TestGame()
        {
            Directory.CreateDirectory(SaveFolder);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
            Debug.Sink = null;
            System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        }

        protected void Start(string scene = "Main Menu") => GameHost.Game.Boot(scene);

        /// <summary>From the home panel: buys the cheapest rod, reel, line and lure (or bobber, hook and bait) and puts them into set 1.</summary>
        protected void FillSet1(bool floatSet = false)
        {
            string[] kinds = floatSet ? new[] { "Rods", "Reels", "Lines", "Bobbers", "Hooks", "Baits" } : new[] { "Rods", "Reels", "Lines", "Lures" };
            Do("click Canvas/Panels/Home/Shop", "select Canvas/Panels/Shop/TopBar/Sort 1");
            foreach (string kind in kinds) Do($"click Canvas/Panels/Shop/Tabs/{kind}", $"click Canvas/Panels/Shop/Kinds/{kind}/List/Item(Clone)/Buy");
            Do("click Canvas/Panels/Shop/Back", "click Canvas/Panels/Home/Inventory", "click Canvas/Panels/Inventory/Sets/SetSelector/Set1");
            foreach (string kind in kinds) Do($"click Canvas/Panels/Inventory/Items/{kind}/List/Item(Clone)/Equip");
            Do("click Canvas/Panels/Inventory/Back");
        }

        /// <summary>Starts with a new profile whose set 1 is complete (spinning with the cheapest lure, or float), in the map.</summary>
        protected void StartWithSetInMap(bool floatSet = false, string profile = "Rig")
        {
            Start();
            CreateProfile(profile);
            FillSet1(floatSet);
            UnityEngine.SceneManagement.SceneManager.LoadScene(MapScene.Name);
            Engine.Run(1f);
        }

        /// <summary>Equips set 1 (or not, with "wait 0") and casts far.</summary>
        protected void Cast(string equip = "key Alpha1")
        {
            Do(equip, "hold Mouse0 1", "wait 3");
            Assert.Equal(State.fishing, PlayerState);
        }

        /// <summary>Runs a tenth of a second at a time, at most a minute, until the cut-line hint (shown in a fight) is or is not on screen.</summary>
        void UntilFighting(bool fighting)
        {
            for (int i = 0; i < 600 && Show().Contains("Hold Q - Cut line") != fighting; i++) Do("wait 0.1");
        }

        /// <summary>Waits for a fish to take the cast lure; returns it.</summary>
        protected FishController Bite()
        {
            UntilFighting(true);
            Assert.Equal(State.fight, PlayerState);
            return MapScene.Player.GetComponent<PlayerFishingGearController>().EquipedFishingSet.HookedFish;
        }

        /// <summary>Casts, waits for a bite and reels the fish in until it is landed; returns it.</summary>
        protected FishController Land(string equip = "key Alpha1")
        {
            Cast(equip);
            FishController fish = Bite();
            Do("down Mouse0");
            UntilFighting(false);
            Do("up Mouse0", "wait 2");
            Assert.Equal(State.collectFish, PlayerState);
            return fish;
        }

        /// <summary>Puts a fish of the catalogue's ID, at this weight, into the keep net and the record book.</summary>
        protected static FishData Keep(int id, float weight)
        {
            FishData fish = Profile.FishDatabase.GetNewInstanceByID(id);
            fish.Weight = weight;
            Profile.AddFish(fish);
            Profile.CheckFishRecord(fish);
            return fish;
        }

        protected string Do(params string[] commands)
        {
            string output = "";
            foreach (string c in commands) output += GameHost.Commands.Execute(c);
            return output;
        }

        protected string Show() => GameHost.Commands.Show();

        protected static PlayerProfile Profile => ProjectAssets.Profile;

        protected static State PlayerState => ProjectAssets.Get<FSMVariable>("PlayerState").Value;

        /// <summary>Creates a profile through the new-profile window and waits for the menu to reload.</summary>
        protected void CreateProfile(string name)
        {
            Do("click Canvas/Panels/Home/NewProfile", $"type Canvas/NewProfileWindow/NameInput {name}", "click Canvas/NewProfileWindow/Accept", "wait 1.5");
        }

        public void Dispose()
        {
            var errors = new System.Collections.Generic.List<Exception>(Engine.Exceptions);
            Engine.Reset();
            Assert.Empty(errors);
            try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        }
    }
}
