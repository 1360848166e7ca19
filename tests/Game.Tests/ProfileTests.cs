/*
 * Drives the main menu's profile screens. Each test calls Start, sends clicks and typing to named
 * UI paths through Do, and searches the text that Show returns. The tests cover first start,
 * creation with refused names, the profile list, loading behind a confirm window and deletion,
 * checking both the UI and the ".sav" files in SaveFolder.
 */
using System.IO;
using System.Linq;
using UFS3;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu's profiles, through the host's "Main Menu" scene.</summary>
    public class ProfileTests : TestGame
    {
        [Fact]
        public void FirstStartOpensTheNewProfileWindow_LaterStartLoadsTheLastProfile()
        {
            Start();
            Assert.Contains("Canvas/NewProfileWindow [window open]", Show());

            CreateProfile("Anna");
            Start();
            Assert.DoesNotContain("NewProfileWindow [window open]", Show());
            Assert.Contains("Canvas/Header/ProfileName: Anna", Show());
            // A new profile starts with 1000000 money, and the second Start brings that profile
            // back as the last one.
            Assert.Equal(1000000f, Profile.Money);
        }

        [Fact]
        public void CreatesTheProfileFile_RefusesBadAndExistingNames()
        {
            Start();
            // "Bob 1" is refused with the InvalidName notice and no "Bob 1.sav" appears; the
            // notice is closed before the next creation.
            Do("type Canvas/NewProfileWindow/NameInput Bob 1", "click Canvas/NewProfileWindow/Accept");
            Assert.Contains("Canvas/Notices/InvalidName [window open]", Show());
            Assert.False(File.Exists(Path.Combine(SaveFolder, "Bob 1.sav")));

            Do("click Canvas/Notices/InvalidName/Close");
            CreateProfile("Bob");
            Assert.True(File.Exists(Path.Combine(SaveFolder, "Bob.sav")));
            // Reading "Money" straight from Bob.sav shows that creation wrote the file and not
            // just memory; a new profile also holds exactly two fishing sets.
            Assert.Equal(1000000f, ES3.Load<float>("Money", "Bob.sav"));
            Assert.Equal(2, Profile.FishingSets.Count);
            Assert.Contains("Canvas/Header/ProfileName: Bob", Show());
            Assert.Contains("Canvas/Header/MoneyBar/Money: 1000000.00$", Show());

            // Creating "Bob" a second time meets the existing profile and opens ProfileNotice
            // instead.
            Do("click Canvas/Panels/Home/NewProfile", "type Canvas/NewProfileWindow/NameInput Bob", "click Canvas/NewProfileWindow/Accept");
            Assert.Contains("Canvas/Notices/ProfileNotice [window open]", Show());
        }

        [Fact]
        public void AfterABootListsEachProfileWithItsMoney_TheLoadedOneMarked()
        {
            Start();
            CreateProfile("Anna");
            // Anna's money changes after her creation, and the list expects 250.50 for her, so the
            // change has to reach her save before Bob is created; money is shown with two
            // decimals.
            Profile.Money = 250.5f;
            CreateProfile("Bob");
            Start();
            Do("click Canvas/Panels/Home/LoadGame");
            string shown = Show();
            Assert.Contains("Slot(Clone)/Name: Anna", shown);
            Assert.Contains("1 lvl | 250.50$", shown);
            Assert.Contains("Name: Bob <color=#FFD700>[Loaded]</color>", shown);
            Assert.Contains("1 lvl | 1000000.00$", shown);
            // Exactly one slot has a Remove button. Because DeletesAProfileAfterConfirming removes
            // the unloaded Anna, the loaded Bob is the one without it.
            Assert.Single(shown.Split('\n'), l => l.EndsWith("/Remove [button]"));
        }

        [Fact]
        public void LoadsAProfileAfterConfirming_FromTheMapTheMenuStartsClean()
        {
            Start();
            CreateProfile("Anna");
            Profile.AddItem(Object.Instantiate(Profile.ItemDatabase.GetItemById(0)));
            // Anna is saved holding one rod; the test then starts in the map as Bob with a set
            // ready, so Bob's inventory is empty.
            StartWithSetInMap(profile: "Bob");
            Assert.Empty(Profile.Inventory);

            // Alpha1 takes the set in hand and Escape opens the in-game menu; the 0.5 s wait lets
            // the menu open before the click.
            Do("key Alpha1", "key Escape", "wait 0.5", "click Canvas/Panels/Home/LoadGame");
            Do($"click {Slot("Anna")}/Load");
            Assert.Contains("Canvas/LoadConfirm [window open]", Show());
            Do("click Canvas/LoadConfirm/Confirm", "wait 1.5");
            Assert.Equal("Anna", Profile.Name);
            Assert.IsType<RodData>(Profile.Inventory.Single());
            Assert.Contains("Canvas/Header/ProfileName: Anna", Show());
            // After the load, Continue is disabled, and equipping Anna's rod empties her
            // inventory, so the set held in Bob's map session no longer locks the inventory.
            Assert.Contains("Canvas/Panels/Home/Continue [button, disabled]", Show());
            Do("click Canvas/Panels/Home/Inventory", "click Canvas/Panels/Inventory/Items/Rods/List/Item(Clone)/Equip");
            Assert.Empty(Profile.Inventory);
        }

        [Fact]
        public void DeletesAProfileAfterConfirming()
        {
            Start();
            CreateProfile("Anna");
            CreateProfile("Bob");
            Do("click Canvas/Panels/Home/LoadGame");
            Do($"click {Slot("Anna")}/Remove");
            Assert.Contains("Canvas/DeleteConfirm [window open]", Show());
            Do("click Canvas/DeleteConfirm/Confirm");
            Assert.False(File.Exists(Path.Combine(SaveFolder, "Anna.sav")));
            Assert.DoesNotContain("Name: Anna", Show());
            Assert.True(File.Exists(Path.Combine(SaveFolder, "Bob.sav")));
        }

        /// <summary>The path of the listed slot that shows this profile name.</summary>
        static string Slot(string name)
        {
            // Ordering by sibling index makes the found position match the "[i]" index in the
            // returned path. StartsWith lets "Bob" match a label carrying the "[Loaded]" suffix,
            // but it also takes the first name that merely begins with the text. FindIndex gives
            // -1 when nothing matches.
            var slots = UnityEngine.Object.FindObjectsByType<UI_LoadSlotButton>(FindObjectsSortMode.None)
                .Select(s => s.transform).OrderBy(t => t.GetSiblingIndex()).ToList();
            int i = slots.FindIndex(t => t.Find("Name").GetComponent<TMPro.TMP_Text>().text.StartsWith(name));
            return $"Canvas/Panels/LoadGame/Slots/Slot(Clone)[{i}]";
        }

        [Fact]
        public void ShowsTheGameVersion()
        {
            Start();
            Assert.Contains("Canvas/Header/Version: v" + Application.version, Show());
        }
    }
}
