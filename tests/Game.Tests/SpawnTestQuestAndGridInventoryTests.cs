/*
 * Covers the SpawnTest scene's entity spawner, a quest counting one event-driven action, and the
 * legacy grid bag. Spawner checks read the spawned entities through the default world's
 * EntityManager and compare them with the FishAuthoring objects. Grid tests address cells by their
 * "Cell(Clone) x y" paths under Case and read the equipped rod from the "currentRod" variable, so
 * each drag or right-click is checked in the cells and in the data.
 */
using System.Linq;
using GameHost;
using Obvious.Soap;
using UFS3;
using Unity.Collections;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The DOTS spawner and spawn test, quests, the legacy grid inventory.</summary>
    public class SpawnTestQuestAndGridInventoryTests : TestGame
    {
        const string Case = "Canvas/Panels/Bag/Case/";
        static string Cell(int x, int y) => $"{Case}Cells/Cell(Clone) {x} {y}";
        static GameObject Item(string name) => Commands.Find(Case + name);
        static bool Taken(int x, int y) => !Commands.Find(Cell(x, y)).GetComponent<UI_ItemCell>().IsEmpty;
        static BaseItemData Rod => ProjectAssets.Get<ItemDataVariable>("currentRod").Value;

        [Fact]
        public void SpawnTestSceneFillsTheEntityGridOnce_AndBuildsItsObjectGrid()
        {
            Start(SpawnTestScene.Name);
            Do("wait 1");
            // After one second, Show reports 64 objects and 100 entities for the fish spawner.
            Assert.Contains("[fish]: 64 objects, 100 entities", Show());

            EntityManager em = World.DefaultGameObjectInjectionWorld.EntityManager;
            using NativeArray<Entity> spawned = em.CreateEntityQuery(typeof(FishTag)).ToEntityArray(Allocator.Temp);
            // The Temp query array is disposed by the using at the end of the test. All 100
            // FishTag entities must sit at distinct positions inside the cube from 0 to 4 on each
            // axis, so none is stacked on another.
            var cells = Enumerable.Range(0, spawned.Length).Select(i => (Vector3)em.GetComponentData<LocalTransform>(spawned[i]).Position).ToList();
            Assert.Equal(100, cells.Distinct().Count());
            Assert.All(cells, p => Assert.True(p.x >= 0f && p.x <= 4f && p.y >= 0f && p.y <= 4f && p.z >= 0f && p.z <= 4f));
            var copies = Object.FindObjectsByType<FishAuthoring>(FindObjectsSortMode.None).Select(f => f.transform.position).ToList();
            Assert.Equal(64, copies.Distinct().Count());
            // The 64 FishAuthoring objects all sit at distinct positions, one of them at (13, 3,
            // 3).
            Assert.Contains(new Vector3(13f, 3f, 3f), copies);
        }

        [Fact]
        public void AQuestCountsItsActionAndCompletes()
        {
            Start();
            Assert.True(Profile.TryCreateProfile("Quest"));
            SceneManager.LoadScene(MapScene.Name);
            Engine.Run(0.5f);
            var quest = ScriptableObject.CreateInstance<QuestData>();
            quest.questType = QuestType.DoSomethingRequiredAmount;
            quest.requiredActionAmount = 3;
            // Each raise of OnJumpButtonPressed counts requiredActionAmount down: from 3 to 1
            // after two Space presses, then to 0 with one completion on the third.
            quest.onRequiredActionPush = ProjectAssets.Get<ScriptableEventNoParam>("OnJumpButtonPressed");
            int completed = 0;
            quest.onQuestComplete += q => completed++;
            var handlers = Ui.Add<MonoEventHandlers>(Ui.Node("Quest", null, false));
            // The handlers are wired before SetActive(true), so enabling the node applies the
            // quest's events. Disabling it later reverts them, so the fourth Space leaves
            // completed at 1.
            Ui.On(handlers.OnEnableRaised, quest.ApplyEventsToHandler);
            Ui.On(handlers.OnDisableRaised, quest.RevertEventsToHandler);
            handlers.gameObject.SetActive(true);

            Do("key Space", "key Space");
            Assert.Equal((1, 0), (quest.requiredActionAmount, completed));
            Do("key Space");
            Assert.Equal((0, 1), (quest.requiredActionAmount, completed));
            handlers.gameObject.SetActive(false);
            Do("key Space");
            Assert.Equal(1, completed);
        }

        void OpenBag()
        {
            Start();
            Do("click Canvas/Panels/Home/Bag", "wait 0.1");
        }

        [Fact]
        public void DragEquipAndAttachInTheLegacyGrid()
        {
            OpenBag();
            // Every database item has one legacy UI_Item in the bag; Reel 2000 starts on cell (2,
            // 0), and (5, 2) is free.
            Assert.Equal(Profile.ItemDatabase.Items.Count, Object.FindObjectsByType<UFS3.Old.UI_Item>(FindObjectsSortMode.None).Length);
            Assert.True(Taken(2, 0) && !Taken(5, 2));

            Do($"drag {Case}Reel 2000 to {Cell(5, 2)}");
            Assert.True(Taken(5, 2) && !Taken(2, 0));
            // Cells are 100 units apart with y running down, so cell (5, 2) is anchored at (500,
            // −200).
            Assert.Equal(new Vector2(500f, -200f), ((RectTransform)Item("Reel 2000").transform).anchoredPosition);

            Do($"rclick {Case}Spin 210");
            Assert.Equal("Spin 210(Clone)", Rod.name);
            Assert.True(Item("Spin 210").transform.Find("Equipped").gameObject.activeSelf);

            // With the rod equipped, right-clicking the reel, line and lure attaches them to it.
            // The reel leaves the grid and frees its cell, all socket images on the rod light up,
            // and Show lists the attached parts.
            Do($"rclick {Case}Reel 2000", $"rclick {Case}Mono 0.20", $"rclick {Case}Spinner 3");
            var rod = (RodData)Rod;
            Assert.True(rod.IsGearReadyToFishing());
            Assert.Null(Item("Reel 2000"));
            Assert.False(Taken(5, 2));
            Assert.True(Item("Spin 210").GetComponentsInChildren<Image>().Where(i => i.transform.parent.name == "Sockets").All(i => i.enabled));
            Assert.Contains("Spin 210 (0,0) | reel: Reel 2000 | line: Mono 0.20 | lure: Spinner 3", Show());
        }

        [Fact]
        public void Rules_BusyCellsRefuseADrop_ASecondReelIsRefused_RightClickUnequips()
        {
            OpenBag();
            Do($"drag {Case}Reel 2000 to {Cell(0, 0)}");
            // Dropping on the busy cell (0, 0) leaves the reel on cell (2, 0), anchored at (200,
            // 0).
            Assert.Equal(new Vector2(200f, 0f), ((RectTransform)Item("Reel 2000").transform).anchoredPosition);
            Assert.True(Taken(2, 0));

            // With no rod equipped, right-clicking the reel equips nothing and leaves it in the
            // bag.
            Do($"rclick {Case}Reel 2000");
            Assert.Null(Rod);
            Assert.NotNull(Item("Reel 2000"));

            // A second reel for a rod that already holds one is refused with GearRefused and stays
            // in the bag. Right-clicking the equipped rod unequips it and hides its Equipped mark.
            Do($"rclick {Case}Spin 210", $"rclick {Case}Reel 2000", $"rclick {Case}Reel 3000");
            Assert.Contains("Canvas/Notices/GearRefused [window open]", Show());
            Assert.NotNull(Item("Reel 3000"));
            Do($"rclick {Case}Spin 210");
            Assert.Null(Rod);
            Assert.False(Item("Spin 210").transform.Find("Equipped").gameObject.activeSelf);
        }
    }
}
