/*
 * Places this UI element on a map: the player's world position plus offset is scaled per axis, and
 * its x and z become the anchored x and y.
 */
using Obvious.Soap;
using UnityEngine;
using UnityEngine.UI;

public class UI_PlayerGeoPoint : MonoBehaviour
{
    public GameObjectVariable playerObject;
    public Vector3 scale;
    public Vector3 offset;

    RectTransform _rectTransform;

    private void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }

    public void UpdatePlayerPosition()
    {
        Vector3 pos = playerObject.Value.transform.position;
        pos = Vector3.Scale(pos + offset, scale);

        _rectTransform.anchoredPosition = new Vector3(pos.x, pos.z);
    }
}
