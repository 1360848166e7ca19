/*
 * Builds the gear and play parts of the main menu in code and wires each to its project assets
 * (Soap variables, events, item parameters) found with Get and assigned by field name with Set.
 * Build is the entry point. It takes the scene's main PanelManager and home panel, adds each panel
 * through Panel, and then fills it with Ui helpers. Later steps rely on the objects earlier ones
 * made, such as the shared ItemButtonParameters and the Notices node. Several widgets both save
 * their value under a key and write a Soap variable. A bind component then pushes the variable
 * back, so widget and variable stay in step.
 */
using System.Collections.Generic;
using __CORE.Scripts.ScriptableObjects.Management;
using Coffee.UIEffects;
using Michsky.LSS;
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UFS3;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameHost.ProjectAssets;

namespace GameHost
{
    /// <summary>
    /// The gear and play parts of the "Main Menu" scene: the shop, the inventory with the fishing-set
    /// slots, the sets panel, the chapter list with Continue, the exit window, the background and the
    /// settings, each joined to its Soap assets, events and panels as the scene joins them.
    /// </summary>
    public static class MainMenuGear
    {
        /// <summary>The kinds sold, in ItemType order (the panel names UI_InventoryList opens).</summary>
        static readonly string[] Kinds = { "Rods", "Reels", "Lines", "Bobbers", "Hooks", "Lures", "Baits" };

        /// <summary>
        /// Runs once per menu. Looks comes first because the shop, the inventory items and the set
        /// slots all share the one parameters asset it prepares.
        /// </summary>
        public static void Build(PanelManager panels, Transform home)
        {
            // The panels' parent takes the windows, listeners, background and camera; Shop and
            // Inventory look up its 'Notices' child, so that child must already exist.
            Transform c = panels.transform.parent;
            Ui.Add<UI_HomePanel>(home.gameObject);
            ItemButtonParameters looks = Looks();
            Shop(panels, looks, c.Find("Notices"));
            Inventory(panels, looks, c);
            Transform sets = Panel(panels, "Sets");
            var setsPanel = Ui.Add<UI_FishingSetsPanel>(sets.gameObject);
            // The set button is built hidden under the Sets panel and handed to the panel as its
            // template.
            var setButton = Ui.Add<UI_FishingSetButton>("Set", sets, false);
            // The Use button calls the set button's own Use.
            Ui.Button("Use", setButton.transform, "Use", setButton.Use);
            Set(setsPanel, "fishingSetButtonTemplate", setButton);
            Chapters(panels, home, c);
            Settings(panels, c);

            var exit = Ui.Add<ModalWindowManager>("ExitWindow", c, false);
            var exitModal = Ui.Add<UI_Modal_Exit>(exit.gameObject);
            // The window offers only Cancel; leaving goes through the quit command, as its text
            // says.
            Ui.Text("Text", exit.transform, "Exit the game? (the quit command leaves)");
            Ui.Button("Cancel", exit.transform, "Cancel", exit.CloseWindow);
            // Home gets one button per panel, each opening the panel of the same name, so these
            // names must match those given to Panel.
            foreach (string panel in new[] { "Play", "Shop", "Inventory", "Sets", "Settings" }) Ui.Open(panel, home, panels, panel);
            Ui.Button("Exit", home, "Exit", exitModal.On_Hotkey_Press_Exit);

            // Background: the water spawned behind the menu joins the culled objects; the camera binds itself.
            GameObject water = Engine.NewPrefab("Water");
            // The spawned water is added to the cullingObjectList asset through
            // BindGameObjectToScriptableList.
            Ui.Add<BindGameObjectToScriptableList>(water).listGameObject = Get<ScriptableListGameObject>("cullingObjectList");
            var background = Ui.Add<UI_MainMenuBackground>("Background", c);
            // The background's image, filter and shadows fields get plain nodes under it, and
            // waterPrefab gets the water spawned above.
            Set(background, "image", Ui.Add<Image>("Image", background.transform, false));
            Set(background, "filter", Ui.Node("Filter", background.transform));
            Set(background, "shadows", Ui.Node("Shadows", background.transform));
            Set(background, "waterPrefab", water);
            Set(Ui.Add<GameObjectBinder>(Ui.Add<Camera>("MenuCamera", c).gameObject), "gameObjectVar", Get<GameObjectVariable>("menuCamera"));
        }

        /// <summary>A panel of the main PanelManager, hidden at first, with a Back button to Home.</summary>
        static Transform Panel(PanelManager panels, string name)
        {
            GameObject panel = Ui.Node(name, panels.transform, false);
            // The PanelItem's name is what Ui.Open and the Back buttons use to switch to this
            // panel.
            panels.panels.Add(new PanelManager.PanelItem { panelName = name, panelObject = panel });
            Ui.Open("Back", panel.transform, panels, "Home");
            return panel.transform;
        }

        static ItemButtonParameters Looks()
        {
            // Bands of green, yellow and red are given by the lower bounds 0.6, 0.3 and 0. The
            // asset is changed in place and returned, so every button built with it shares one
            // object.
            var p = Get<ItemButtonParameters>("ItemButtonParameters");
            p.good = new ItemButtonParameters.DurabilityLevelDisplay { minDurability = 0.6f, color = Color.green };
            p.average = new ItemButtonParameters.DurabilityLevelDisplay { minDurability = 0.3f, color = Color.yellow };
            p.bad = new ItemButtonParameters.DurabilityLevelDisplay { minDurability = 0f, color = Color.red };
            p.itemAvailableColor = Color.white;
            p.itemBlockedColor = Color.red;
            return p;
        }

        static void Shop(PanelManager panels, ItemButtonParameters looks, Transform notices)
        {
            Transform shop = Panel(panels, "Shop");
            var bar = Ui.Add<UI_ShopTopBar>("TopBar", shop);
            var search = Ui.Add<InputFieldManager>("Search", bar.transform);
            search.inputText = Ui.Add<TMP_InputField>(search.gameObject);
            // Submitting the search field runs the top bar's search.
            Ui.On(search.onSubmit, bar.OnSearchFieldSubmit);
            var sort = Ui.Add<Dropdown>("Sort", bar.transform);
            // The item order fixes the indices 0 to 2 that the sort passes on and keeps in
            // _Shop_Sort.
            foreach (string s in new[] { "Name", "Price up", "Price down" }) sort.CreateNewItem(s);
            // A persistent void listener calls OnSortDropdownValueChanged on every change of the
            // sort.
            UnityEventTools.AddVoidPersistentListener(sort.onValueChanged, bar.OnSortDropdownValueChanged);
            var keepSort = Ui.Add<BindIntVariableToUnityEvent>(sort.gameObject);
            // The binder reads _Shop_Sort on awake and calls ChangeDropdownInfo with it, so the
            // dropdown shows the stored sort.
            Set(keepSort, "_IntToCheck", Get<IntVariable>("_Shop_Sort"));
            Set(keepSort, "_CheckOnAwake", true);
            Set(keepSort, "OnValueChanged", Ui.Call<int>(sort.ChangeDropdownInfo));
            Set(bar, "_SearchField", search);
            Set(bar, "_SearchButton", Ui.Button("SearchButton", bar.transform, "Search", bar.OnSearchButtonClick));
            Set(bar, "_SortDropdown", sort);

            var kinds = Ui.Add<PanelManager>("Kinds", shop);
            Transform tabs = Ui.Node("Tabs", shop).transform;
            // One item template serves all seven kind panels.
            UI_ItemDataButton template = ShopItem(looks);
            for (int i = 0; i < Kinds.Length; i++)
            {
                // The cast from i to ItemType relies on Kinds following the enum order, and only
                // the first kind's panel starts shown.
                var panel = Ui.Add<UI_GearShopPanel>(Kinds[i], kinds.transform, i == 0);
                panel.itemType = (ItemType)i;
                Set(panel, "_ButtonTemplate", template);
                Set(panel, "_ButtonParent", Ui.Node("List", panel.transform).transform);
                kinds.panels.Add(new PanelManager.PanelItem { panelName = Kinds[i], panelObject = panel.gameObject });
                // Each tab opens its kind's panel through the nested Kinds manager, not the main
                // one.
                Ui.Open(Kinds[i], tabs, kinds, Kinds[i]);
            }

            var details = Ui.Add<UI_ShopDetailsPanel>("Details", shop);
            Set(details, "_Name", Ui.Text("Name", details.transform));
            Set(details, "_Image", Ui.Add<Image>("Icon", details.transform));
            Set(details, "_Parameters", Ui.Text("Stats", details.transform));
            Set(details, "_Description", Ui.Text("Description", details.transform));
            // Buy calls the details panel's AddItem, and the button's Image becomes
            // _PurchaseButtonBackground.
            Set(details, "_PurchaseButtonBackground", Ui.Add<Image>(Ui.Button("Buy", details.transform, "Buy", details.AddItem).gameObject));
            Set(details, "_ItemButtonParameters", looks);

            // The notice is tied to the OnNotRequiredMoneyHave event by name.
            Ui.Notice(notices, "NotEnoughMoney", "Not enough money.", "OnNotRequiredMoneyHave");
        }

        /// <summary>One shop entry: click selects it, Buy buys it.</summary>
        static UI_ItemDataButton ShopItem(ItemButtonParameters looks)
        {
            // Built with Engine.NewPrefab so the panels can spawn copies; the ShopButtonManager's
            // click goes to the item's OnButtonClick.
            GameObject go = Engine.NewPrefab("Item");
            var shopButton = Ui.Add<ShopButtonManager>(go);
            var b = Ui.Add<UI_ItemDataButton>(go);
            Ui.On(shopButton.onClick, b.OnButtonClick);
            Set(b, "_ShopButtonManager", shopButton);
            Set(b, "_Highlight", Ui.Add<CanvasGroup>("Highlight", go.transform));
            Set(b, "_PurchaseButtonBackground", Ui.Add<Image>(Ui.Button("Buy", go.transform, "Buy", b.AddItem).gameObject));
            Set(b, "_ItemButtonParameters", looks);
            return b;
        }

        static void Inventory(PanelManager panels, ItemButtonParameters looks, Transform c)
        {
            Transform inventory = Panel(panels, "Inventory");
            Ui.Add<CanvasGroup>(inventory.gameObject);
            Ui.Add<UI_Inventory>(inventory.gameObject);
            var shown = Ui.Add<MonoEventHandlers>(inventory.gameObject);
            // The in-game menu holds this flag on over the map; UI_Inventory shows the panel when it turns on, so
            // the panel turns it on afresh, and leaving the panel keeps it on while the menu is still open.
            BoolVariable enabled = Get<BoolVariable>("isInventoryEnabled"), inGameMenu = Get<BoolVariable>("IsInGameMainMenuEnabled");
            // Example: opened from the in-game menu with the flag already true, it still goes
            // false and then true.
            shown.OnEnableRaised = Ui.Call(() => { enabled.Value = false; enabled.Value = true; });
            shown.OnDisableRaised = Ui.Call(() => enabled.Value = inGameMenu.Value);

            Transform items = Ui.Node("Items", inventory).transform;
            for (int i = 0; i < Kinds.Length; i++)
            {
                // Each list gets its own template from InventoryItem, a List node as button
                // parent, a GoToShop button and the main PanelManager as mainContent.
                var list = Ui.Add<UI_InventoryList>(Kinds[i], items);
                list.ItemType = (ItemType)i;
                list.buttonParent = (RectTransform)Ui.Node("List", list.transform).transform;
                Set(list, "InventoryButtonTemplate", InventoryItem(looks));
                Set(list, "noItemButton", Ui.Button("GoToShop", list.transform, "No items: go to the shop", list.OnNoItemButtonClick));
                Set(list, "mainContent", panels);
            }

            // The slots of the set being edited; the selector sits after them so they are awake when it fills them.
            Transform sets = Ui.Node("Sets", inventory).transform;
            Transform slotsParent = Ui.Node("Slots", sets).transform;
            var icons = new List<Sprite>();
            // One placeholder 4x4 sprite per ItemType from 0 up to and including Weight, each
            // named after its type, so the slots have an icon for every type.
            for (int i = 0; i <= (int)ItemType.Weight; i++)
                icons.Add(Sprite.Create(new Texture2D(4, 4) { name = ((ItemType)i).ToString() }, new Rect(0, 0, 4, 4), Vector2.one * 0.5f));
            var slots = new List<UI_SlotItemAssignButton>();
            // Slots exist only for the seven sold kinds, in ItemType order.
            for (int i = 0; i < Kinds.Length; i++) slots.Add(Slot(slotsParent, (ItemType)i, looks, icons));
            var selector = Ui.Add<UI_FishingSlotsController>("SetSelector", sets);
            Set(selector, "_Slots", slots);
            for (int i = 0; i < 2; i++)
                UnityEventTools.AddIntPersistentListener(Ui.Button("Set" + (i + 1), selector.transform, "Set " + (i + 1)).onClick, selector.SelectSet, i);

            Ui.Notice(c.Find("Notices"), "SetInHand", "The set in hand can't be changed: put it away first.", "onPlayerEquipedNotifyCanAssignItem");
            var sell = Ui.Add<EventListenerItemData>("InventoryListener", c);
            // The OnSellItemFromInventory event is answered by the profile's
            // SellItemFromInventory.
            sell.AddResponse(Get<ScriptableEventItemData>("OnSellItemFromInventory"), Ui.Call<BaseItemData>(Profile.SellItemFromInventory));

            // The item window shown on hover over an inventory item or a slot.
            var window = Ui.Add<ModalWindowManager>("ItemWindow", c, false);
            Ui.Add<CanvasGroup>(window.gameObject);
            Ui.Add<Animator>(window.gameObject);
            var stats = Ui.Add<UI_ItemStatisticWindow>(window.gameObject);
            Set(stats, "modalWindowManager", window);
            Set(stats, "_Name", Ui.Text("Name", window.transform));
            Set(stats, "_Image", Ui.Add<Image>("Icon", window.transform));
            Set(stats, "_Parameters", Ui.Text("Stats", window.transform));
            Set(stats, "_Description", Ui.Text("Description", window.transform));
            // The window is shifted by 320 on x for inventory items and by -320 for set slots.
            Set(stats, "XpositionOffsetForItemPanel", 320f);
            Set(stats, "XpositionOffsetForSetPanel", -320f);
            var hover = Ui.Add<EventListenerGameObject>("ItemWindowListener", c);
            // The item hover events show and hide the statistics window through its pointer
            // handlers.
            hover.AddResponse(Get<ScriptableEventGameObject>("OnUIItemPointerEnter"), Ui.Call<GameObject>(stats.PointerEnterHandler));
            hover.AddResponse(Get<ScriptableEventGameObject>("OnUIItemPointerExit"), Ui.Call<GameObject>(stats.PointerExitHandler));
            MapFish.Menu(inventory);
        }

        /// <summary>One inventory entry: in assign mode a click picks it; Equip puts it straight into the set; Sell sells it.</summary>
        static UI_InventoryButton InventoryItem(ItemButtonParameters looks)
        {
            GameObject go = Engine.NewPrefab("Item");
            var shopButton = Ui.Add<ShopButtonManager>(go);
            var b = Ui.Add<UI_InventoryButton>(go);
            // The prefab holds a catalogue item, as the template asset did, so a spawned copy has data before Initialize.
            b.ItemData = ProjectAssets.Profile.ItemDatabase.Items[0];
            // Click tries to assign the item, and hover and leave go to the item's pointer
            // handlers.
            Ui.On(shopButton.onClick, b.TryAssign);
            Ui.On(shopButton.onHover, b.PointerEnterHandler);
            Ui.On(shopButton.onLeave, b.PointerExitHandler);
            Set(b, "_DurabilityBar", Durability(go.transform));
            Set(b, "_ItemButtonParameters", looks);
            // Equip calls TryAssignDirect and is also held as _EquipDirect.
            Set(b, "_EquipDirect", Ui.Button("Equip", go.transform, "Equip", b.TryAssignDirect));
            Ui.Button("Sell", go.transform, "Sell", b.SellItem);
            return b;
        }

        static UI_SlotItemAssignButton Slot(Transform parent, ItemType type, ItemButtonParameters looks, List<Sprite> icons)
        {
            GameObject go = Ui.Node(type.ToString(), parent);
            var shopButton = Ui.Add<ShopButtonManager>(go);
            var slot = Ui.Add<UI_SlotItemAssignButton>(go);
            slot.Type = type;
            Ui.On(shopButton.onHover, slot.PointerEnterHandler);
            Ui.On(shopButton.onLeave, slot.PointerExitHandler);
            Set(slot, "_Icons", icons);
            Set(slot, "_ShopButtonManager", shopButton);
            Set(slot, "_AssignButton", Ui.Button("Assign", go.transform, "Assign", slot.AssignItem).gameObject);
            // Assign, Remove and Cancel all call the same AssignItem and are handed over as three
            // separate objects.
            Set(slot, "_RemoveButton", Ui.Button("Remove", go.transform, "Remove", slot.AssignItem).gameObject);
            Set(slot, "_CancelButton", Ui.Button("Cancel", go.transform, "Cancel", slot.AssignItem).gameObject);
            Set(slot, "_DurabilityBar", Durability(go.transform));
            Set(slot, "_ItemButtonParameters", looks);
            return slot;
        }

        static ProgressBar Durability(Transform parent)
        {
            var bar = Ui.Add<ProgressBar>("Durability", parent);
            // Only the Bar image is the bar's fill; Frame is a plain image beside it.
            bar.barImage = Ui.Add<Image>("Bar", bar.transform);
            Ui.Add<Image>("Frame", bar.transform);
            return bar;
        }

        /// <summary>
        /// The chapter list (the map's Play loads it through the loading screen; the second chapter is locked and has no
        /// map) and Continue on the home panel. Each entry's identifier takes its chapter's default state, as the
        /// chapter manager gives it.
        /// </summary>
        static void Chapters(PanelManager panels, Transform home, Transform c)
        {
            Ui.Add<LSS_Manager>("LoadingScreen", c);
            // The loader asset is found by the map scene's name and then pointed at that scene.
            var loader = Get<SO_SceneLoader>("SceneLoader " + MapScene.Name);
            loader.SceneName = MapScene.Name;
            var chapters = Ui.Add<ChapterManager>("Chapters", Panel(panels, "Play"));
            chapters.chapters.Add(new ChapterManager.ChapterItem { chapterID = MapScene.ChapterID, title = MapScene.Name });
            chapters.chapters.Add(new ChapterManager.ChapterItem { chapterID = "river", title = "River", defaultState = ChapterManager.ChapterState.Locked });
            // Only the first chapter's onPlay loads a scene.
            Ui.On(chapters.chapters[0].onPlay, loader.LoadScene);
            for (int i = 0; i < chapters.chapters.Count; i++)
            {
                // The copy is needed because the for variable i is one variable shared by every
                // lambda and would be 2 by the time any Play runs.
                int index = i;
                ChapterManager.ChapterItem chapter = chapters.chapters[i];
                GameObject item = Ui.Node(chapter.title, chapters.transform);
                var identifier = Ui.Add<UI_ChapterIdentifier>(item);
                var state = Ui.Add<ChapterIdentifier>(item);
                state.isLocked = chapter.defaultState == ChapterManager.ChapterState.Locked;
                Set(identifier, "chapterIdentifier", state);
                Set(identifier, "uiEffect", Ui.Add<UIEffect>(item));
                Ui.Text("Title", item.transform, chapter.title);
                // Play records the chapter as current before invoking its onPlay, and the button
                // is interactable only for unlocked chapters, so River's stays disabled.
                Ui.Button("Play", item.transform, "Play", () => { chapters.currentChapterIndex = index; chapter.onPlay.Invoke(); }).Interactable(!state.isLocked);
            }

            var resume = Ui.Add<BoxButtonManager>("Continue", home);
            // Continue's click goes to the UI_ContinueGame on the same object.
            Ui.On(resume.onClick, Ui.Add<UI_ContinueGame>(resume.gameObject).OnButtonClick);
            Ui.Text("Text", resume.transform, "Continue");
        }

        /// <summary>Settings restored and applied on an always-on object; their widgets on the Settings panel.</summary>
        static void Settings(PanelManager panels, Transform c)
        {
            var quality = Get<IntVariable>("SettingLevel");
            var drawDistance = Get<IntVariable>("settings_drawDistance");
            var underwater = Get<FloatVariable>("settings_audio_underwater");
            var sensitivity = Get<FloatVariable>("MouseSensitivity");
            var reverseLook = Get<BoolVariable>("ReverseLook");
            var waterQuality = Get<IntVariable>("settings_waterQuality");
            var antialiasing = Get<IntVariable>("settings_antialiasing");

            GameObject settings = Ui.Node("GameSettings", c);
            var handlers = Ui.Add<GameSettingsEventsHandlers>(settings);
            Set(handlers, "audioMixer", new AudioMixer { name = "Mixer" });
            var binder = Ui.Add<GameSettingBinder>(settings);
            binder.graphicsManager = Ui.Add<GraphicsManager>(settings);
            // Resolutions are filled in before the resolution dropdown below routes its choices to
            // SetResolution.
            binder.graphicsManager.InitializeResolutions();
            // The binder's change events are applied by the handlers: quality level, underwater
            // audio, and LOD bias from draw distance.
            Ui.On(binder.OnSettingChanged, handlers.ChangeSettingLevel);
            Ui.On(binder.OnChangeAudioUnderwater, handlers.ChangeAudioUnderwater);
            Ui.On(binder.OnChangeDrawDistance, handlers.ChangeLODBias);
            // Each entry names the stored key the binder restores and the Soap variable it writes;
            // the keys match the saveKey of the widgets below, e.g. 'Quality' for the quality
            // selector.
            binder.settingsPrefsToLoad = new List<GameSettingBinder.SettingsPrefs>
            {
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.HorizontalSelector, prefsKey = "Quality", soapVariableToUpdate = quality, eventBinds = new() },
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.HorizontalSelector, prefsKey = "DrawDistance", soapVariableToUpdate = drawDistance, eventBinds = new() },
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.Slider, prefsKey = "UnderwaterAudio", soapFloatVariableToUpdate = underwater, eventBinds = new() },
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.Slider, prefsKey = "MouseSensitivity", soapFloatVariableToUpdate = sensitivity, eventBinds = new() },
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.Switch, prefsKey = "ReverseLook", soapBoolVariableToUpdate = reverseLook, eventBinds = new() },
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.HorizontalSelector, prefsKey = "WaterQuality", soapVariableToUpdate = waterQuality, eventBinds = new() },
                new() { type = GameSettingBinder.SettingsPrefs.SettingsType.HorizontalSelector, prefsKey = "Antialiasing", soapVariableToUpdate = antialiasing, eventBinds = new() },
            };
            var wait = Ui.Add<ModalWindowManager>("PleaseWait", c, false);
            Ui.Text("Text", wait.transform, "Please wait...");
            // Ui.Bind ties the pleaseWait_IsOpen variable to the wait window's OpenWindow and
            // CloseWindow.
            Ui.Bind(settings, Get<BoolVariable>("pleaseWait_IsOpen"), Ui.Call(wait.OpenWindow), Ui.Call(wait.CloseWindow));

            Transform panel = Panel(panels, "Settings");
            // The title order fixes the index written to each variable, e.g. Quality 0 is Low and
            // 3 is Ultra.
            Selector(panel, "Quality", quality, "Low", "Medium", "High", "Ultra");
            Selector(panel, "DrawDistance", drawDistance, "Near", "Middle", "Far", "Farthest");
            Selector(panel, "WaterQuality", waterQuality, "Low", "Medium", "High", "Very high");
            Selector(panel, "Antialiasing", antialiasing, "Off", "FXAA", "TAA", "SMAA");
            var look = Ui.Add<SwitchManager>("ReverseLook", panel);
            look.saveValue = true;
            look.saveKey = "ReverseLook";
            // The switch writes reverseLook on every change, and the bind, set to check on enable,
            // sets the switch from the variable.
            look.onValueChanged.AddListener(v => reverseLook.Value = v);
            var lookBind = Ui.Add<BindBoolVariableToSwitch>(look.gameObject);
            Set(lookBind, "_BoolToCheck", reverseLook);
            Set(lookBind, "_CheckOnEnable", true);
            Set(lookBind, "_Switch", look);
            // Slider returns the value text; the underwater one gets UI_PercentSettingText and the
            // sensitivity one gets CustomBindTextMeshPro.
            Set(Ui.Add<UI_PercentSettingText>(Slider(panel, "UnderwaterAudio", underwater).gameObject), "setting", underwater);
            Ui.Add<CustomBindTextMeshPro>(Slider(panel, "MouseSensitivity", sensitivity).gameObject).floatVariable = sensitivity;
            var resolution = Ui.Add<Dropdown>("Resolution", panel);
            resolution.saveSelected = true;
            resolution.saveKey = "Resolution";
            foreach (Resolution r in Screen.resolutions) resolution.CreateNewItem(r.ToString());
            // Picks the entry matching the current screen size; FindIndex gives -1 when none
            // matches, and Max turns that into 0, the first resolution.
            resolution.selectedItemIndex = Mathf.Max(0, System.Array.FindIndex(Screen.resolutions, r => r.width == Screen.width && r.height == Screen.height));
            Ui.On(resolution.onValueChanged, binder.graphicsManager.SetResolution);
            var marker = Ui.Add<UI_SettingSelector>("ReelSettingMarker", panel);
            // The marker's two x positions, 100 for the reel and 200 for depth.
            Set(marker, "reelXPos", 100f);
            Set(marker, "depthXPos", 200f);
        }

        static void Selector(Transform parent, string key, IntVariable value, params string[] titles)
        {
            // Saved under its key; each change writes the chosen index to the variable, and the
            // bind, set to check on enable, moves the selector to the variable's value.
            var selector = Ui.Add<HorizontalSelector>(key, parent);
            selector.saveSelected = true;
            selector.saveKey = key;
            foreach (string t in titles) selector.items.Add(new HorizontalSelector.Item { itemTitle = t });
            selector.onValueChanged.AddListener(i => value.Value = i);
            var bind = Ui.Add<BindIntVariableToHorizontalSelector>(selector.gameObject);
            Set(bind, "_IntToCheck", value);
            Set(bind, "_CheckOnEnable", true);
            Set(bind, "_HorizontalSelector", selector);
        }

        /// <summary>A saved slider writing its variable, kept in step with it, and its value text.</summary>
        static TextMeshProUGUI Slider(Transform parent, string key, FloatVariable value)
        {
            var manager = Ui.Add<SliderManager>(key, parent);
            manager.mainSlider = Ui.Add<UnityEngine.UI.Slider>(manager.gameObject);
            // The slider starts at the variable's value before its saving and listeners are set
            // up.
            manager.mainSlider.value = value.Value;
            manager.saveValue = true;
            manager.saveKey = key;
            manager.onValueChanged.AddListener(v => value.Value = v);
            var keep = Ui.Add<BindFloatVariableToUnityEvent>(manager.gameObject);
            Set(keep, "_FloatToCheck", value);
            Set(keep, "_CheckOnAwake", true);
            // The keeper, set to check on awake, pushes the variable back into the slider, so
            // slider and variable start equal.
            Set(keep, "OnValueChanged", Ui.Call<float>(v => manager.mainSlider.value = v));
            return Ui.Text("Value", manager.transform);
        }

    }
}
