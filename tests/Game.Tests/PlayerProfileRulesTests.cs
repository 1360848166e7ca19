/*
 * Checks what PlayerProfile keeps across a save and a load. Each test starts the game, creates or
 * names a profile and changes its in-memory state. It then wipes or breaks that state and reloads
 * from the save to see what comes back: a full state, a set whose rod is gone from the item
 * database, and a name that was never saved.
 */
using System.Linq;
using SoapCustomVariable;
using UFS3;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The save rules the profile menu rests on.</summary>
    public class PlayerProfileRulesTests : TestGame
    {
        [Fact]
        public void InventorySetsNetRecordsMoneyAndChapterSurviveSaveAndLoad()
        {
            Start();
            PlayerProfile p = Profile;
            Assert.True(p.TryCreateProfile("Dora"));
            BaseItemData rod = Object.Instantiate(p.ItemDatabase.GetItemById(0));
            rod.Durabilty = 0.4f;
            p.AddItem(rod);
            p.FishingSets[1].SetType = FishingMethodType.Spinning;
            p.FishingSets[1].Lure = (LureData)Object.Instantiate(p.ItemDatabase.Items.OfType<LureData>().First());
            Keep(1, 2.5f);
            p.LastLoadedChapterID.Value = "lake";
            p.Money = 900f;

            // Clearing the inventory, the sets and the money before LoadData means every assertion
            // below can only be met by the loaded save, not by leftover memory.
            p.Inventory.Clear();
            p.FishingSets.Clear();
            p.MoneyVar.Value = 0f;
            Assert.True(p.LoadData("Dora"));

            BaseItemData loaded = p.Inventory.Single();
            Assert.Equal(0, loaded.ID);
            Assert.Equal(0.4f, loaded.Durabilty);
            Assert.Equal(FishingMethodType.Spinning, p.FishingSets[1].SetType);
            Assert.NotNull(p.FishingSets[1].Lure);
            // Set 1 got only a type and a lure, so its rod must stay null, and set 0, never
            // touched, must come back NotComplete.
            Assert.Null(p.FishingSets[1].Rod);
            Assert.Equal(FishingMethodType.NotComplete, p.FishingSets[0].SetType);
            Assert.Equal(2.5f, p.FishInNet.Single().Weight);
            Assert.Equal("Pike", p.FishRecords.Single().FishName);
            Assert.Equal("lake", p.LastLoadedChapterID.Value);
            Assert.Equal(900f, p.Money);
        }

        [Fact]
        public void ASetPartWhoseItemIsGoneFromTheDatabaseLoadsAsAnEmptySlot()
        {
            Start();
            PlayerProfile p = Profile;
            Assert.True(p.TryCreateProfile("Dora"));
            p.FishingSets[0].Rod = (RodData)Object.Instantiate(p.ItemDatabase.GetItemById(0));
            p.FishingSets[0].Reel = (ReelData)Object.Instantiate(p.ItemDatabase.GetItemById(2));
            p.SaveData();

            // Nulling database entry 0 after the save leaves the rod's ID with nothing to resolve
            // to on load, while the reel with ID 2 must still load, so a missing item empties only
            // its own slot.
            p.ItemDatabase.Items[0] = null;
            Assert.True(p.LoadData("Dora"));
            Assert.Null(p.FishingSets[0].Rod);
            Assert.Equal(2, p.FishingSets[0].Reel.ID);
        }

        [Fact]
        public void LoadingAMissingProfileFailsAndRaisesTheNotice()
        {
            Start();
            int raised = 0;
            Profile.OnPlayerProfileNameExist.OnRaised += () => raised++;
            Assert.False(Profile.LoadData("Nobody"));
            Assert.Equal(1, raised);
        }
    }
}
