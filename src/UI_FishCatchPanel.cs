/*
 * Plays the catch announcement and takes it down when the fish is collected or released. A catch
 * event stores the fish and starts a coroutine that shows the name, then the weight, then the
 * record title if a new record is flagged, with a StyleDurationInterval pause before each later
 * step, and finally fades in the buy panel. Collect and release share one handler that plays out
 * the titles and fades the buy panel out before disabling it. The event subscriptions follow
 * OnEnable and OnDisable.
 */
using Michsky.UI.MTP;
using DG.Tweening;
using Obvious.Soap;
using System.Collections;
using UnityEngine;

public class UI_FishCatchPanel : MonoBehaviour
{
    [SerializeField] ScriptableEventFishData OnFishCatched;
    [SerializeField] ScriptableEventFishData OnFishCollected;
    [SerializeField] ScriptableEventFishData OnFishReleased;

    [SerializeField] private StyleManager _FishNameTitle;
    [SerializeField] private StyleManager _FishWeightTitle;
    [SerializeField] private StyleManager _NewRecordTitle;
    [SerializeField] private CanvasGroup _BuyPanelGroup;

    FishData _CatchedFish;
    public float StyleDurationInterval = 0.4f;

    public BoolVariable IsNewRecordRegistred;

    private void OnEnable()
    {
        OnFishCatched.OnRaised += OnFishCatched_OnRaised;
        OnFishCollected.OnRaised += OnFishCollected_OnRaised;
        OnFishReleased.OnRaised += OnFishReleased_OnRaised;
    }

    private void OnDisable()
    {
        OnFishCatched.OnRaised -= OnFishCatched_OnRaised;
        OnFishCollected.OnRaised -= OnFishCollected_OnRaised;
        OnFishReleased.OnRaised -= OnFishReleased_OnRaised;
    }

    private void OnFishReleased_OnRaised(FishData fishData)
    {
        OnFishCollected_OnRaised(fishData);
    }

    private void OnFishCollected_OnRaised(FishData fishData)
    {
        _FishNameTitle.PlayOutAndDisable();
        _FishWeightTitle.PlayOutAndDisable();

        if (_NewRecordTitle.gameObject.activeSelf)
            _NewRecordTitle.PlayOutAndDisable();

        _BuyPanelGroup.DOFade(0f, StyleDurationInterval)
            .OnComplete(() => _BuyPanelGroup.gameObject.SetActive(false));
    }

    private void OnFishCatched_OnRaised(FishData fishData)
    {
        _CatchedFish = fishData;
        StartCoroutine(Tween());
    }

    IEnumerator Tween()
    {
        string fishName = _CatchedFish.FishName;
        float fishWeight = _CatchedFish.Weight;

        // The fish name goes into the third text item of the title style.
        _FishNameTitle.textItems[2].text = fishName.ToUpper();
        _FishNameTitle.gameObject.SetActive(true);
        yield return new WaitForSeconds(StyleDurationInterval);

        _FishWeightTitle.textItems[0].text = $"{fishWeight:0.00} kg";
        _FishWeightTitle.gameObject.SetActive(true);

        // The flag is cleared after the record title is shown, so the next catch does not show it
        // again.
        if (IsNewRecordRegistred)
        {
            yield return new WaitForSeconds(StyleDurationInterval);

            _NewRecordTitle.gameObject.SetActive(true);
            IsNewRecordRegistred.Value = false;
        }

        // With the default 0.4 s interval, the buy panel starts fading in 0.8 s after the name
        // appears, or 1.2 s after it when there is a new record.
        yield return new WaitForSeconds(StyleDurationInterval);

        _BuyPanelGroup.gameObject.SetActive(true);
        _BuyPanelGroup.DOFade(1f, StyleDurationInterval);
    }
}
