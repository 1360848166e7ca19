/*
 * Lets the player pick a time of day with a slider in a modal window. A press of the shared button
 * flag opens the window and seeds the slider from the stored hour. The slider then edits a pending
 * hour in _dayTime. ApplyTime writes that hour back and CancelTime drops it; both close the window
 * through DissmissWindow. While the window is open, LateUpdate pauses time, frees the cursor and
 * shows the pending time as HH:MM.
 */
using System;
using DG.Tweening;
using Michsky.UI.Heat;
using Obvious.Soap;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UI_ChangeDayTime : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI timeText;

    [SerializeField]
    private SliderManager sliderManager;

    [SerializeField]
    private ModalWindowManager modalWindowManager;

    public FloatVariable dayTime;
    public BoolVariable isWindowButtonPressed;
    public BoolVariable isDayTimeWindowEnabled;

    private float _dayTime;
    private bool _isEnabled;

    private void Awake()
    {
        sliderManager.onValueChanged.AddListener(ChangeTime);
    }

    private void OnEnable()
    {
        isWindowButtonPressed.OnValueChanged += IsWindowButtonPressedOnOnValueChanged;
    }

    private void OnDisable()
    {
        isWindowButtonPressed.OnValueChanged -= IsWindowButtonPressedOnOnValueChanged;
    }

    private void IsWindowButtonPressedOnOnValueChanged(bool isPressed)
    {
        // Only a change to pressed opens the window; a release is ignored.
        if (!isPressed) return;

        _isEnabled = true;
        isDayTimeWindowEnabled.Value = true;

        _dayTime = dayTime.Value;
        modalWindowManager.OpenWindow();
        // The slider covers a 24-hour day as 0..1, e.g. hour 18 sets it to 0.75.
        sliderManager.mainSlider.value = _dayTime / 24;
    }

    private void ChangeTime(float time)
    {
        // A slider value of 1 would mean hour 24, so it wraps to midnight and the slider is moved
        // back to 0.
        if(time >= 1)
        {
            sliderManager.mainSlider.value = 0;
            _dayTime = 0;
        }
        else
        {
            _dayTime = time * 24;
        }
    }

    public void ApplyTime()
    {
        dayTime.Value = _dayTime;
        DissmissWindow();
    }

    public void CancelTime()
    {
        _dayTime = dayTime.Value;
        DissmissWindow();
    }
    
    private void DissmissWindow()
    {
        _isEnabled = false;
        // Undoes the pause and the cursor unlock that LateUpdate keeps applying while the window
        // is open.
        Time.timeScale = 1f;
        isDayTimeWindowEnabled.Value = false;
        modalWindowManager.CloseWindow();
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void LateUpdate()
    {
        if (!_isEnabled)
        {
            return;
        }
        
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
        Time.timeScale = 0f;

        var hours = (int)_dayTime;
        // The fractional hour becomes minutes, e.g. 13.75 gives 13 hours and 45 minutes, shown as
        // 13:45.
        var minutes = (int)((_dayTime - hours) * 60);

        string gameTime = hours.ToString("D2") + ":" + minutes.ToString("D2");

        timeText.text = gameTime;
    }
}
