/*
 * Holds a skill's name and its multi-line description.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "SkillData", menuName = "Data/SkillData", order = 0)]
public class SkillData : ScriptableObject
{
    public string SkillName;
    [TextArea(3, 3)]
    public string SkillDescription;
}
