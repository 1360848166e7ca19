/*
 * Each frame, writes the world position of the object held in playerGameObject into this object's
 * text.
 */
using Obvious.Soap;
using TMPro;
using UnityEngine;

public class UI_PlayerPositionText : MonoBehaviour
{
    [SerializeField] private GameObjectVariable playerGameObject;

    private TextMeshProUGUI textMesh;

    private void Awake()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }

    private void Update()
    {
        textMesh.text = playerGameObject.Value.transform.position.ToString();
    }
}
