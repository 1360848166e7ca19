using System;
using System.IO;
using System.Linq;
using GameHost;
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

        protected static T Item<T>() where T : UFS3.BaseItemData => (T)UnityEngine.Object.Instantiate(Profile.ItemDatabase.Items.OfType<T>().First());

        /// <summary>Starts with a new profile whose set 1 is complete (spinning with the first lure, or float), in the map.</summary>
        protected void StartWithSetInMap(bool floatSet = false, string profile = "Rig")
        {
            Start();
            Assert.True(Profile.TryCreateProfile(profile));
            FishingSetData set = Profile.FishingSets[0];
            set.Rod = Item<UFS3.RodData>();
            set.Reel = Item<UFS3.ReelData>();
            set.Line = Item<UFS3.LineData>();
            set.SetType = floatSet ? FishingMethodType.Float : FishingMethodType.Spinning;
            if (floatSet)
            {
                set.Bobber = Item<UFS3.BobberData>();
                set.Hook = Item<UFS3.HookData>();
                set.Bait = Item<UFS3.BaitData>();
            }
            else
            {
                set.Lure = Item<UFS3.LureData>();
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene(GameHost.MapScene.Name);
            Engine.Run(1f);
        }

        protected string Do(params string[] commands)
        {
            string output = "";
            foreach (string c in commands) output += GameHost.Commands.Execute(c);
            return output;
        }

        protected string Show() => GameHost.Commands.Show();

        protected static PlayerProfile Profile => ProjectAssets.Profile;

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
