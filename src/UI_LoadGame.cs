/*
 * Lists saved profiles as load slots and moves to the main menu once a profile is created or
 * loaded. OnEnable spawns one slot per profile name and keeps the add-profile slot after them.
 * OnDisable destroys the spawned slots, so the next enable rebuilds the list without duplicates.
 */
using DG.Tweening;
using Michsky.UI.Heat;
using Obvious.Soap;
using System;
using UFS3.Management;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_LoadGame : MonoBehaviour
{
    public PlayerProfile PlayerProfile;
    public BoolVariable IsInGameMainMenuEnabled;

    [SerializeField] private UI_LoadSlotButton _SlotTemplate;
    [SerializeField] private Transform _SlotTemplateParent;
    [SerializeField] private Transform _SlotAddProfile;
    [SerializeField] private CanvasGroup _FadeCanvas;

    private void OnEnable()
    {
        PlayerProfile.OnProfileCreated += PlayerProfile_OnProfileCreated;

        foreach (var item in PlayerProfile.GetProfiles())
            Instantiate(_SlotTemplate, _SlotTemplateParent).Initialize(item);

        // Instantiate appends the new slots as last children, so the add-profile entry is moved
        // back to the end.
        _SlotAddProfile.SetAsLastSibling();
    }

    private void OnDisable()
    {
        PlayerProfile.OnProfileCreated -= PlayerProfile_OnProfileCreated;

        foreach (var item in _SlotTemplateParent.GetComponentsInChildren<UI_LoadSlotButton>())
            Destroy(item.gameObject);
    }

    private void PlayerProfile_OnProfileCreated()
    {
        OnLoadSlot_ProfileLoaded();
    }

    public void OnLoadSlot_ProfileLoaded()
    {
        float timeToOpenMenu = 1;

        _FadeCanvas.gameObject.SetActive(true);

        // The fade runs for one second, and the scene load starts only when it completes, after
        // the splash screen flag is cleared.
        _FadeCanvas.DOFade(1, timeToOpenMenu).OnComplete(() =>
        {
            MenuManager.bypassSplashScreen = false;
            UFS3.Management.SceneManager.LoadAsync("Main Menu", LoadSceneMode.Single);
        });

    }
}
