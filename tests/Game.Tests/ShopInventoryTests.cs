/*
 * Exercises the main menu's shop, inventory, fishing sets, play and settings by driving named UI
 * paths with Do and reading Show's lines. NewGame and Buy build most tests' state the same way: a
 * fresh profile, then purchases made through the shop's details panel. Entries pulls a list's
 * visible entries out of Show, and Entry turns an item name into the indexed path that Do clicks,
 * so both clicks and assertions follow what is displayed. Some tests start in the map scene to
 * check the in-game menu and the set-in-hand lock.
 */
using System.Linq;
using System.Reflection;
using GameHost;
using Obvious.Soap;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>Shop, inventory, fishing sets, play and settings, through the host's "Main Menu" scene.</summary>
    public class ShopInventoryTests : TestGame
    {
        const string Home = "Canvas/Panels/Home", Shop = "Canvas/Panels/Shop", Items = "Canvas/Panels/Inventory/Items",
            Slots = "Canvas/Panels/Inventory/Sets/Slots", Settings = "Canvas/Panels/Settings";

        void NewGame()
        {
            Start();
            CreateProfile("Anna");
        }

        /// <summary>Buys one item through the shop's details panel, back on the home panel after.</summary>
        void Buy(string kind, string name)
        {
            // The entry is looked up only after the tab is open, since Entry reads the list as
            // currently shown.
            Do($"click {Home}/Shop", $"click {Shop}/Tabs/{kind}");
            Do($"click {Entry($"{Shop}/Kinds/{kind}/List", name)}", $"click {Shop}/Details/Buy", $"click {Shop}/Back");
        }

        /// <summary>The shown entries of a list: "name | price$", or the name alone while the price is hidden.</summary>
        string[] Entries(string list) => Show().Split('\n').Where(l => l.StartsWith(list + "/Item(Clone) [item]: ")).Select(l => l.Substring(l.IndexOf("]: ") + 3).Trim()).ToArray();

        /// <summary>
        /// Only the text before " | " is compared, so "Reel 2000 | 90$" matches "Reel 2000". For
        /// entries { "Reel 2000 | 90$", "Reel 3000 | 140$" }, "Reel 3000" gives
        /// ".../List/Item(Clone)[1]". With no match, FindIndex gives -1 and the path ends in
        /// "[-1]".
        /// </summary>
        string Entry(string list, string name) => $"{list}/Item(Clone)[{System.Array.FindIndex(Entries(list), e => e.Split(" | ")[0] == name)}]";

        [Fact]
        public void BrowsesAKind_SearchesAndSortsByPrice()
        {
            NewGame();
            Do($"click {Home}/Shop", $"click {Shop}/Tabs/Reels");
            // A line such as ".../Reels/List/Item(Clone) [item]: Reel 2000 | 90$" yields "Reel
            // 2000 | 90$": the text after "]: ", trimmed. The default order is by rising price.
            Assert.Equal(new[] { "Reel 2000 | 90$", "Reel 3000 | 140$" }, Entries($"{Shop}/Kinds/Reels/List"));
            // Sort option 2 turns the order to falling price, with 140$ before 90$.
            Do($"select {Shop}/TopBar/Sort 2");
            Assert.Equal(new[] { "Reel 3000 | 140$", "Reel 2000 | 90$" }, Entries($"{Shop}/Kinds/Reels/List"));
            // Searching "2000" leaves only Reel 2000.
            Do($"type {Shop}/TopBar/Search 2000");
            Assert.Equal(new[] { "Reel 2000 | 90$" }, Entries($"{Shop}/Kinds/Reels/List"));
        }

        [Fact]
        public void SelectingAnItemShowsItsNameAndStats()
        {
            NewGame();
            Do($"click {Home}/Shop");
            // Before any entry is clicked, the details panel already shows Float 390.
            Assert.Contains($"{Shop}/Details/Name: Float 390", Show());
            Do($"click {Entry($"{Shop}/Kinds/Rods/List", "Spin 210")}");
            Assert.Contains($"{Shop}/Details/Name: Spin 210", Show());
            Assert.Contains("<b>Length:</b> 2.1m", Show());
            Assert.Contains($"{Shop}/Details/Description: Light spinning rod for perch and small pike.", Show());
            Do($"click {Shop}/Tabs/Lures", $"click {Entry($"{Shop}/Kinds/Lures/List", "Spinner 3")}");
            Assert.Contains($"{Shop}/Details/Description: Spinner for perch. | <size=32><b>Best for:</b></size> | Perch", Show());
        }

        [Fact]
        public void BuyingTakesThePriceCountsTheMoneyBarAndKeepsTheRod()
        {
            NewGame();
            Buy("Rods", "Spin 210");
            Do("wait 0.5");
            // The header money line is parsed mid-count, with '$' and any '\r' trimmed. Half a
            // second after the 120$ purchase, the bar must lie strictly between the old 1000000
            // and the new 999880, so it counts down rather than jumping. A second later it reads
            // 999880.00.
            float shown = float.Parse(Show().Split('\n').First(l => l.StartsWith("Canvas/Header/MoneyBar/Money: ")).Split(": ")[1].TrimEnd('$', '\r'));
            Assert.InRange(shown, 999880.01f, 999999.99f);
            Do("wait 1");
            Assert.Contains("Canvas/Header/MoneyBar/Money: 999880.00$", Show());
            Do($"click {Home}/Inventory");
            Assert.Equal(new[] { "Spin 210 | 120$" }, Entries($"{Items}/Rods/List"));
        }

        [Fact]
        public void AfterARestartTheShopBuysTheItemClicked()
        {
            NewGame();
            // The restart comes between creating the profile and shopping; the second Start then
            // reads the purchase back from the save.
            Start();
            Do($"click {Home}/Shop", $"click {Shop}/Tabs/Lures");
            Do($"click {Entry($"{Shop}/Kinds/Lures/List", "Wobbler 9")}");
            Assert.Contains($"{Shop}/Details/Name: Wobbler 9", Show());
            Do($"click {Shop}/Details/Buy", $"click {Shop}/Back");

            Start();
            Do($"click {Home}/Inventory");
            Assert.Equal("Wobbler 9", Entries($"{Items}/Lures/List").Single().Split(" | ")[0]);
        }

        [Fact]
        public void TooLittleMoneyBuysNothing()
        {
            NewGame();
            // 100 is below Spin 210's 120$ price, and the Buy button on the list entry itself is
            // used instead of the details panel.
            Profile.Money = 100f;
            Do($"click {Home}/Shop");
            Do($"click {Entry($"{Shop}/Kinds/Rods/List", "Spin 210")}/Buy");
            Assert.Contains("Canvas/Notices/NotEnoughMoney [window open]", Show());
            Assert.Equal(100f, Profile.Money);
            Assert.Empty(Profile.Inventory);
        }

        [Fact]
        public void AnEmptyKindGoesToItsShop()
        {
            NewGame();
            Do($"click {Home}/Inventory");
            Assert.Contains($"{Items}/Lures/GoToShop [button]", Show());
            Do($"click {Items}/Lures/GoToShop");
            Assert.Contains("Canvas/Panels [panel]: Shop", Show());
            Assert.Contains($"{Shop}/Kinds [panel]: Lures", Show());
        }

        [Fact]
        public void FillingSet1MakesASpinningSet_EmptyingASlotGivesTheItemBack()
        {
            NewGame();
            Buy("Rods", "Spin 210");
            Buy("Reels", "Reel 2000");
            Buy("Lines", "Braid 0.12");
            Buy("Lures", "Spinner 3");
            // Rod Assign narrows the view to rods, and clicking the rod entry fills the slot; the
            // line and the lure go in through their entries' Equip buttons.
            Do($"click {Home}/Inventory", "click Canvas/Panels/Inventory/Sets/SetSelector/Set1", $"click {Slots}/Rod/Assign");
            Assert.Equal(new[] { "Spin 210" }, Entries($"{Items}/Rods/List"));
            Do($"click {Items}/Rods/List/Item(Clone)", $"click {Slots}/Reel/Assign", $"click {Items}/Reels/List/Item(Clone)");
            Do($"click {Items}/Lines/List/Item(Clone)/Equip", $"click {Items}/Lures/List/Item(Clone)/Equip");
            Assert.Contains($"{Slots}/Lure [item]: Spinner 3", Show());
            // All four bought items now sit in FishingSets[0], which "Set1" selects, so the
            // inventory is empty and the set is Spinning and armed.
            Assert.Empty(Profile.Inventory);
            Assert.Equal(FishingMethodType.Spinning, Profile.FishingSets[0].SetType);
            Assert.True(Profile.FishingSets[0].IsSetArmed());
            // Removing the lure returns it with its 9$ price and puts Assign back on the slot.
            Do($"click {Slots}/Lure/Remove");
            Assert.Equal(new[] { "Spinner 3 | 9$" }, Entries($"{Items}/Lures/List"));
            Assert.Contains($"{Slots}/Lure/Assign [button]", Show());
        }

        [Fact]
        public void WithTheSetInHandTheInventoryRefusesAChangeWithANotice()
        {
            StartWithSetInMap();
            Do("key Alpha1", "key I", "wait 0.5", "click Canvas/Panels/Inventory/Sets/SetSelector/Set1", $"click {Slots}/Lure/Remove");
            Assert.Contains("Canvas/Notices/SetInHand [window open]", Show());
            Assert.NotNull(Profile.FishingSets[0].Lure);
        }

        [Fact]
        public void SellingAnItemPaysItsPriceAndSavesIt()
        {
            NewGame();
            Buy("Lures", "Wobbler 9");
            Do($"click {Home}/Inventory", $"click {Items}/Lures/List/Item(Clone)/Sell");
            // Wobbler 9 costs 9$ and the sale pays it back in full: 1000000 − 9 + 9 = 1000000. The
            // save's "Inventory" array is already empty, so the sale reached Anna.sav at once.
            Assert.Equal(1000000f, Profile.Money);
            Assert.Contains($"{Items}/Lures/GoToShop [button]", Show());
            Assert.Empty(ES3.Load<object[]>("Inventory", "Anna.sav"));
        }

        [Fact]
        public void HoveringAnItemOrAFilledSlotShowsItsStats()
        {
            NewGame();
            Buy("Bobbers", "Bobber 3g");
            Do($"click {Home}/Inventory", $"hover {Items}/Bobbers/List/Item(Clone)");
            Assert.Contains("Canvas/ItemWindow/Name: Bobber 3g", Show());
            // A filled slot shows the same item window on hover, and Back on the inventory closes
            // it.
            Do($"click {Slots}/Bobber/Assign", $"click {Items}/Bobbers/List/Item(Clone)", $"hover {Slots}/Bobber");
            Assert.Contains("Canvas/ItemWindow [window open]", Show());
            Assert.Contains("Canvas/ItemWindow/Stats: <b>Weight:</b> 3g", Show());
            Do("click Canvas/Panels/Inventory/Back");
            Assert.DoesNotContain("Canvas/ItemWindow [window open]", Show());
        }

        [Fact]
        public void TheInGameSetsPanelPutsTheChosenSetInThePlayersHands()
        {
            StartWithSetInMap();
            // Assert.Same requires the gear controller to hold the very FishingSets[0] object
            // after Use and Continue, not a copy.
            Do("key Escape", "wait 0.5", $"click {Home}/Sets", "click Canvas/Panels/Sets/Set(Clone)[0]/Use", "click Canvas/Panels/Sets/Back", $"click {Home}/Continue", "wait 0.5");
            Assert.Same(Profile.FishingSets[0], MapScene.Player.GetComponent<PlayerFishingGearController>().EquipedFishingSet.FishingSetData);
        }

        [Fact]
        public void PlaySavesTheChapterAndLoadsTheMap_ContinueLoadsItAgain()
        {
            NewGame();
            // A new profile has no saved chapter, so Continue starts disabled.
            Assert.Contains($"{Home}/Continue [button, disabled]", Show());
            Do($"click {Home}/Play", "click Canvas/Panels/Play/Chapters/Lake/Play", "wait 0.1");
            Assert.Equal(MapScene.Name, SceneManager.GetActiveScene().name);
            // Play writes the chapter ID to the save; after the restart, Continue reaches the same
            // map scene.
            Assert.Equal(MapScene.ChapterID, ES3.Load<string>("LastLoadedChapterID", "Anna.sav"));

            Start();
            Do($"click {Home}/Continue", "wait 0.1");
            Assert.Equal(MapScene.Name, SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void InTheMapIOpensTheInventoryMenu_SetsSwitch_ContinueClosesIt()
        {
            NewGame();
            Buy("Rods", "Spin 210");
            Buy("Reels", "Reel 2000");
            var log = new System.Collections.Generic.List<string>();
            // Debug.Sink collects log messages so the "Main Menu" unload can be checked at the
            // end.
            Debug.Sink = (type, message) => log.Add(message);
            Do($"click {Home}/Inventory", "click Canvas/Panels/Inventory/Back");
            Do($"click {Home}/Play", "click Canvas/Panels/Play/Chapters/Lake/Play", "wait 1", "key I", "wait 0.5");
            Assert.Contains("Canvas/Panels [panel]: Inventory", Show());
            // In the map, Set1's Equip moves the rod into FishingSets[0]; after switching to Set2,
            // the reel's Equip shows disabled.
            Do("click Canvas/Panels/Inventory/Sets/SetSelector/Set1", $"click {Items}/Rods/List/Item(Clone)/Equip", "click Canvas/Panels/Inventory/Sets/SetSelector/Set2");
            Assert.Contains($"{Items}/Reels/List/Item(Clone)/Equip [button, disabled]", Show());
            Do("click Canvas/Panels/Inventory/Back", $"click {Home}/Continue", "wait 0.5");
            // Continue closes the in-game menu. The rod is kept as a "(Clone)" instance, the menu
            // flag is false, Canvas/Panels is gone and the "Main Menu" scene logs its unload.
            Assert.Equal("Spin 210(Clone)", Profile.FishingSets[0].Rod.name);
            Assert.False(ProjectAssets.Get<BoolVariable>("IsInGameMainMenuEnabled").Value);
            Assert.Null(Commands.Find("Canvas/Panels"));
            Assert.Contains("Scene 'Main Menu' unloaded successfully.", log);
        }

        [Fact]
        public void ExitWindow_Background_LockedChapter()
        {
            NewGame();
            Do($"click {Home}/Play");
            // River is greyed as locked, while Lake stays playable.
            Assert.Contains("Canvas/Panels/Play/Chapters/River [greyed]", Show());
            Assert.DoesNotContain("Chapters/Lake [greyed]", Show());
            Do("click Canvas/Panels/Play/Back");

            Do($"click {Home}/Exit");
            Assert.Contains("Canvas/ExitWindow [window open]", Show());
            Assert.Contains(Commands.Find("Water(Clone)"), ProjectAssets.Get<ScriptableListGameObject>("cullingObjectList"));
        }

        [Fact]
        public void SettingsAreRestoredAppliedAndKeptInStep()
        {
            // The preferences are written and quality is forced to 0 before Start, so level 1
            // afterwards can only come from the saved preferences; the 1.1 s wait gives them time
            // to apply.
            PlayerPrefs.SetInt("HorizontalSelector_Quality", 1);
            PlayerPrefs.SetFloat("Slider_UnderwaterAudio", 0.5f);
            PlayerPrefs.SetString("Switch_ReverseLook", "true");
            QualitySettings.SetQualityLevel(0);
            Start();
            Do("wait 1.1");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            // The mixer field is private and is read by reflection. The 0.5 slider expects -6.02
            // dB, which is 20 × log10(0.5), to two decimals.
            var mixer = (AudioMixer)typeof(GameSettingsEventsHandlers).GetField("audioMixer", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(Commands.Find("Canvas/GameSettings").GetComponent<GameSettingsEventsHandlers>());
            Assert.True(mixer.GetFloat("Underwater", out float db));
            Assert.Equal(-6.02f, db, 2);

            Do($"click {Home}/Settings");
            string shown = Show();
            // Saved index 1 shows as "Medium", "true" as an on switch and 0.5 as 50%; mouse
            // sensitivity, with no saved value, shows 1.
            Assert.Contains($"{Settings}/Quality [selector]: Medium", shown);
            Assert.Contains($"{Settings}/ReverseLook [switch]: on", shown);
            Assert.Contains($"{Settings}/UnderwaterAudio/Value: 50%", shown);
            Assert.Contains($"{Settings}/MouseSensitivity/Value: 1", shown);
            ProjectAssets.Get<IntVariable>("settingSelected").Value = 1;
            Assert.Equal(100f, ((RectTransform)Commands.Find($"{Settings}/ReelSettingMarker").transform).anchoredPosition.x);
            Assert.Same(Commands.Find("Canvas/MenuCamera"), ProjectAssets.Get<GameObjectVariable>("menuCamera").Value);
            Do($"select {Settings}/Quality 3", $"click {Settings}/ReverseLook");
            // Changing the quality shows PleaseWait until it applies; after 1.1 s, level 3 is in
            // force and the window is gone.
            Assert.Contains("Canvas/PleaseWait [window open]", Show());
            Do("wait 1.1");
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.DoesNotContain("PleaseWait [window open]", Show());

            QualitySettings.SetQualityLevel(0);
            // Forcing level 0 again before the restart shows that level 3 came back from the
            // preferences; the switch click turned the saved "true" into a false ReverseLook.
            Start();
            Do("wait 1.1");
            Assert.Equal(3, QualitySettings.GetQualityLevel());
            Assert.False(ProjectAssets.Get<BoolVariable>("ReverseLook").Value);
        }

        [Fact]
        public void ASavedResolutionPastTheListTakesTheLastOne()
        {
            // Screen.resolutions.Length is one past the last index, so the saved value must fall
            // back to the last resolution, whose width Screen.width reports shortly after start.
            PlayerPrefs.SetInt("Dropdown_Resolution", Screen.resolutions.Length);
            Start();
            Do("wait 0.1");
            int width = Screen.width;
            Screen.SetResolution(1920, 1080, true);
            Assert.Equal(Screen.resolutions[^1].width, width);
        }

        [Fact]
        public void EquipDirectGivesTheReplacedPartBack()
        {
            NewGame();
            Buy("Rods", "Spin 210");
            Buy("Rods", "Float 390");
            Do($"click {Home}/Inventory", "click Canvas/Panels/Inventory/Sets/SetSelector/Set1");
            // Spin 210 goes in first, picked by name. Float 390 is then the only rod left in the
            // list, and its Equip replaces Spin 210 and gives it back.
            Do($"click {Entry($"{Items}/Rods/List", "Spin 210")}/Equip");
            Do($"click {Items}/Rods/List/Item(Clone)/Equip");
            Assert.Contains($"{Slots}/Rod [item]: Float 390", Show());
            Assert.Equal(new[] { "Spin 210 | 120$" }, Entries($"{Items}/Rods/List"));
        }

        [Fact]
        public void Set2IsEditedApartFromSet1()
        {
            NewGame();
            Buy("Bobbers", "Bobber 3g");
            Do($"click {Home}/Inventory", "click Canvas/Panels/Inventory/Sets/SetSelector/Set2", $"click {Slots}/Bobber/Assign", $"click {Items}/Bobbers/List/Item(Clone)");
            Assert.Equal(FishingMethodType.Float, Profile.FishingSets[1].SetType);
            Assert.Null(Profile.FishingSets[0].Bobber);
            Do("click Canvas/Panels/Inventory/Sets/SetSelector/Set1");
            // Splitting into lines makes this an exact line match: Set1's bobber slot shows the
            // bare placeholder "Bobber", not "Bobber 3g", so Set2 was edited on its own.
            Assert.Contains($"{Slots}/Bobber [item]: Bobber", Show().Split('\n'));
        }
    }
}
