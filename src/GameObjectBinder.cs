/*
 * Publishes this object into a shared GameObject variable at Start; Rebind replaces it with
 * another object.
 */
using Obvious.Soap;
using UnityEngine;

public class GameObjectBinder : MonoBehaviour
{
    [SerializeField] private GameObjectVariable gameObjectVar;

    void Start()
    {
        gameObjectVar.Value = gameObject;
    }

    public void Rebind(GameObject gameObject)
    {
        gameObjectVar.Value = gameObject;
    }
}
