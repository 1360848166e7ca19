/*
 * Keeps this GameObject in a shared list while the component is enabled.
 */
using Obvious.Soap;
using UnityEngine;

public class BindGameObjectToScriptableList : MonoBehaviour
{
    public ScriptableListGameObject listGameObject;

    void OnEnable()
    {
        listGameObject.Add(this.gameObject);
    }

    void OnDisable()
    {
        listGameObject.Remove(this.gameObject);
    }
}
