using Obvious.Soap;
using UnityEngine;

public class WaterBlockersController : MonoBehaviour
{
    public BoolVariable isPlayerEquiped;

    private void OnEnable()
    {
        // Applies the current value before subscribing, so the first child starts in the right
        // state.
        PlayerStateOnOnValueChanged(isPlayerEquiped.Value);
        isPlayerEquiped.OnValueChanged += PlayerStateOnOnValueChanged;
    }

    private void OnDisable()
    {
        isPlayerEquiped.OnValueChanged -= PlayerStateOnOnValueChanged;
    }

    private void PlayerStateOnOnValueChanged(bool setter)
    {
        // Requires at least one child; that child is shown only while the flag is true.
        transform.GetChild(0).gameObject.SetActive(setter);
    }
}
