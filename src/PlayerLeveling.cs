/*
 * Stores a player's level, current XP, XP needed for the next level, and an XP curve.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PlayerLeveling", menuName = "Scriptable Objects/PlayerLeveling")]
public class PlayerLeveling : ScriptableObject
{
    public int playerLevel;
    public int currentXP;
    public int xpNeededForNextLevel;

    public AnimationCurve xpCurve;
}
