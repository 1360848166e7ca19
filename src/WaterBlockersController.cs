/*
 * Shows the first child only while the shared equipped flag is true, syncing on enable and on each
 * change.
 */
using Obvious.Soap;
using UnityEngine;

public class WaterBlockersController : MonoBehaviour
{
    public BoolVariable isPlayerEquiped;

    private void OnEnable()
    {
        IsPlayerEquipedOnOnValueChanged(isPlayerEquiped.Value);
        isPlayerEquiped.OnValueChanged += IsPlayerEquipedOnOnValueChanged;
    }

    private void OnDisable()
    {
        isPlayerEquiped.OnValueChanged -= IsPlayerEquipedOnOnValueChanged;
    }

    private void IsPlayerEquipedOnOnValueChanged(bool isEquiped)
    {
        // Needs at least one child; GetChild throws otherwise.
        transform.GetChild(0).gameObject.SetActive(isEquiped);
    }
}
