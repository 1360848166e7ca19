using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Where an [OwnComponent] field's component is looked up.
/// </summary>
public enum ComponentSearchType
{
    ThisGameObject = 0,
}

/// <summary>
/// Marks a field that MonoBehaviourExtended.Awake fills with the component of the field's type.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class OwnComponentAttribute : Attribute
{
    public ComponentSearchType SearchType { get; }

    public OwnComponentAttribute(ComponentSearchType searchType = ComponentSearchType.ThisGameObject)
    {
        SearchType = searchType;
    }
}

/// <summary>
/// A MonoBehaviour whose Awake fills its [OwnComponent] fields from its own GameObject; a subclass
/// with its own Awake calls base.Awake() first.
/// </summary>
public class MonoBehaviourExtended : MonoBehaviour
{
    protected void Awake()
    {
        for (Type t = GetType(); t != typeof(MonoBehaviourExtended); t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (field.IsDefined(typeof(OwnComponentAttribute), false))
                {
                    field.SetValue(this, GetComponent(field.FieldType));
                }
            }
        }
    }
}
