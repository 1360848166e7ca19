/*
 * Raises up to two Soap events when Interact is called: a no-parameter event first, then a
 * GameObject event carrying paramGameObject; an event left unassigned is skipped.
 */
using Obvious.Soap;
using UnityEngine;

public class InteractionObject : MonoBehaviour {
    #region Public Variables

    public ScriptableEventNoParam OnTakeBoatEventNoParam;

    public ScriptableEventGameObject OnEventGameObject;

    public GameObject paramGameObject;
    
    #endregion Public Variables

    #region Public Methodes

    public void Interact() {
        if (OnTakeBoatEventNoParam != null)
            OnTakeBoatEventNoParam.Raise();

        if (OnEventGameObject != null)
            OnEventGameObject.Raise(paramGameObject);
    }

    #endregion Public Methodes
}
