/*
 * Holds references to three shared float variables for player skill values; it has no logic.
 */
using Obvious.Soap;
using UnityEngine;

public class PlayerSkills : MonoBehaviour
{
    public FloatVariable gearDamageScale;
    public FloatVariable handsStrength;
    public FloatVariable fastReelHand;
}
