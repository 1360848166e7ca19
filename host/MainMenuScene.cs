/*
 * Builds the main menu canvas in code and passes it to the gear, multiplayer and legacy inventory
 * builders before turning it on. The profile flow runs through Soap string events. A slot raises a
 * load or remove click, a listener on the canvas passes the name to the matching confirm modal and
 * opens its window, and confirming raises a second event that every slot listens to. Home and Load
 * Game are pages of one PanelManager. The new-profile window opens from two buttons and from
 * UI_NewGame's onLoadData event.
 */
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GameHost
{
    /// <summary>
    /// The "Main Menu" scene as the scene file would hold it: the profile header, the new-profile window,
    /// the load-game panel with its slot template and confirm windows, joined by their Soap events.
    /// Built inactive, wired, then switched on, so Awake and OnEnable see a wired scene.
    /// </summary>
    public static class MainMenuScene
    {
        public static void Build(Scene scene)
        {
            // Every part built below, including those of the three other builders, hangs under
            // this inactive canvas and stays dormant until the final SetActive.
            GameObject canvas = Ui.Node("Canvas", null, false);
            Transform c = canvas.transform;
            // Templates is inactive, so the slot, lobby and player templates under it are never
            // shown themselves.
            Transform templates = Ui.Node("Templates", c, false).transform;

            // Header: the loaded profile's name and the game version.
            Transform header = Ui.Node("Header", c).transform;
            GameObject nameLabel = Ui.Node("ProfileName", header);
            Ui.Add<TextMeshProUGUI>(nameLabel);
            Ui.Add<LayoutGroupFix>(nameLabel);
            // The label's TextMeshProUGUI is added first so that GetComponent can find it and hand
            // it to UI_ProfileName.
            ProjectAssets.Set(Ui.Add<UI_ProfileName>(nameLabel), "_ProfileNameText", nameLabel.GetComponent<TextMeshProUGUI>());
            GameObject moneyBar = Ui.Node("MoneyBar", header);
            Ui.Add<Animator>(moneyBar);
            ProjectAssets.Set(Ui.Add<UI_MoneyBar>(moneyBar), "_MoneyText", Ui.Text("Money", moneyBar.transform));
            GameObject version = Ui.Node("Version", header);
            Ui.Add<TextMeshProUGUI>(version);
            Ui.Add<UI_GameVersion>(version);

            // Notices raised by the profile checks.
            Transform notices = Ui.Node("Notices", c).transform;
            // Each notice is tied to an event name: invalidCharacters for the name check,
            // OnPlayerProfileNameExist for the exists-or-missing case.
            Ui.Notice(notices, "InvalidName", "The name may hold letters and digits only.", "invalidCharacters");
            Ui.Notice(notices, "ProfileNotice", "A profile with this name already exists, or the profile was not found.", "OnPlayerProfileNameExist");

            // Panels: home and the load-game list.
            var panels = Ui.Add<PanelManager>("Panels", c);
            GameObject home = Ui.Node("Home", panels.transform);
            GameObject loadPanel = Ui.Node("LoadGame", panels.transform, false);
            panels.panels.Add(new PanelManager.PanelItem { panelName = "Home", panelObject = home });
            // The page is registered as "Load Game" with a space, while its node is named
            // LoadGame. The home button below opens it by the registered string.
            panels.panels.Add(new PanelManager.PanelItem { panelName = "Load Game", panelObject = loadPanel });
            Ui.Open("Back", loadPanel.transform, panels, "Home");
            Transform slots = Ui.Node("Slots", loadPanel.transform).transform;

            // The new-profile window: UI_NewGame opens it when the last profile does not load.
            var newWindow = Ui.Add<ModalWindowManager>("NewProfileWindow", c);
            Ui.Text("Title", newWindow.transform, "New profile");
            var nameField = Ui.Add<TMP_InputField>("NameInput", newWindow.transform);
            // UI_NewGame sits on the window object itself and reads the typed name from NameInput.
            var newGame = Ui.Add<UI_NewGame>(newWindow.gameObject);
            ProjectAssets.Set(newGame, "_NameText", nameField);
            Ui.On(newGame.onLoadData, newWindow.OpenWindow);
            Ui.Button("Accept", newWindow.transform, "Accept", newGame.TryAcceptNewProfile);

            Ui.Button("LoadGame", home.transform, "Load Game", () => panels.OpenPanel("Load Game"));
            Ui.Button("NewProfile", home.transform, "New Profile", newWindow.OpenWindow);
            // The "+ New Profile" button sits inside Slots, beside the slot copies, and is passed
            // to UI_LoadGame as _SlotAddProfile below.
            Ui.Button("AddProfile", slots, "+ New Profile", newWindow.OpenWindow);

            // The list of profiles lives on the load-game panel, so it is built each time the panel opens.
            GameObject fade = Ui.Node("Fade", c, false);
            // The fade node starts inactive and fully transparent, and becomes UI_LoadGame's fade
            // canvas.
            Ui.Add<CanvasGroup>(fade).alpha = 0f;
            var loadGame = Ui.Add<UI_LoadGame>(loadPanel);
            // The slot template wires its OnLoadProfile to this UI_LoadGame, so UI_LoadGame has to
            // be added first.
            UI_LoadSlotButton slot = SlotTemplate(templates, loadGame);
            ProjectAssets.Set(loadGame, "_SlotTemplate", slot);
            ProjectAssets.Set(loadGame, "_SlotTemplateParent", slots);
            // Find returns the AddProfile button created above; it must exist before this line, or
            // null is stored.
            ProjectAssets.Set(loadGame, "_SlotAddProfile", slots.Find("AddProfile"));
            ProjectAssets.Set(loadGame, "_FadeCanvas", fade.GetComponent<CanvasGroup>());

            // Confirm windows: a slot's click stores the name and opens the window; confirm raises it back.
            var loadConfirm = Ui.Add<ModalWindowManager>("LoadConfirm", c, false);
            var modalLoad = Ui.Add<UI_ModalProfileLoad>(loadConfirm.gameObject);
            Ui.Text("Text", loadConfirm.transform, "Load this profile?");
            // Confirm runs the modal's OnConfirmClicked and then closes the window. Cancel only
            // closes it, and the delete window is wired the same way.
            Ui.Button("Confirm", loadConfirm.transform, "Load", modalLoad.OnConfirmClicked, loadConfirm.CloseWindow);
            Ui.Button("Cancel", loadConfirm.transform, "Cancel", loadConfirm.CloseWindow);
            var deleteConfirm = Ui.Add<ModalWindowManager>("DeleteConfirm", c, false);
            var modalDelete = Ui.Add<UI_ModalProfileDelete>(deleteConfirm.gameObject);
            Ui.Text("Text", deleteConfirm.transform, "Delete this profile?");
            Ui.Button("Confirm", deleteConfirm.transform, "Delete", modalDelete.OnConfirmClicked, deleteConfirm.CloseWindow);
            Ui.Button("Cancel", deleteConfirm.transform, "Cancel", deleteConfirm.CloseWindow);

            var slotClicks = Ui.Add<EventListenerString>("SlotClickListener", c);
            // The first action passes the slot's string to the modal. The second ignores the
            // string and opens the matching confirm window.
            slotClicks.AddResponse(ProjectAssets.Get<ScriptableEventString>("On_LoadSlot_LoadClicked"), Ui.Call<string>(modalLoad.OnLoadSlotLoadClicked, _ => loadConfirm.OpenWindow()));
            slotClicks.AddResponse(ProjectAssets.Get<ScriptableEventString>("On_LoadSlot_RemoveClicked"), Ui.Call<string>(modalDelete.OnLoadSlotRemoveClicked, _ => deleteConfirm.OpenWindow()));

            // These run while the canvas is still inactive. MainMenuMultiplayer.Build looks up
            // Templates and Notices under it, so both must already exist.
            MainMenuGear.Build(panels, home.transform);
            MainMenuMultiplayer.Build(panels, home.transform);
            MainMenuLegacyInventory.Build(panels, home.transform);
            canvas.SetActive(true);
        }

        /// <summary>One profile slot, kept inactive as the template the list copies.</summary>
        static UI_LoadSlotButton SlotTemplate(Transform templates, UI_LoadGame loadGame)
        {
            GameObject go = Ui.Node("Slot", templates);
            TextMeshProUGUI name = Ui.Text("Name", go.transform);
            TextMeshProUGUI description = Ui.Text("Description", go.transform);
            var slot = Ui.Add<UI_LoadSlotButton>(go);
            // Load uses the Heat ButtonManager that Ui.Button makes, while Remove below is a plain
            // Unity Button whose onClick is wired directly.
            ButtonManager load = Ui.Button("Load", go.transform, "Load", slot.LoadProfileClicked);
            var delete = Ui.Add<Button>("Remove", go.transform);
            Ui.On(delete.onClick, slot.RemoveProfileClicked);
            ProjectAssets.Set(slot, "_NameText", name);
            ProjectAssets.Set(slot, "_DescriptionText", description);
            ProjectAssets.Set(slot, "_LoadButton", load);
            ProjectAssets.Set(slot, "_DeleteButton", delete);
            // A profile loaded from a slot is reported to UI_LoadGame's OnLoadSlot_ProfileLoaded.
            Ui.On(slot.OnLoadProfile, loadGame.OnLoadSlot_ProfileLoaded);
            // The listener is a component of the template, so every copy of the slot carries its
            // own. Each copy hears both confirm events and passes the string to LoadProfile or
            // RemoveProfile.
            var confirms = Ui.Add<EventListenerString>(go);
            confirms.AddResponse(ProjectAssets.Get<ScriptableEventString>("On_ModalProfileLoad_ConfirmClicked"), Ui.Call<string>(slot.LoadProfile));
            confirms.AddResponse(ProjectAssets.Get<ScriptableEventString>("On_ModalProfileDelete_ConfirmClicked"), Ui.Call<string>(slot.RemoveProfile));
            return slot;
        }

    }
}
