/*
 * Moves a cursor object by the mouse delta scaled by speed and keeps it inside xClamp and yClamp.
 * It tracks the UI-layer Button it overlaps through 2D triggers, tints that button with its
 * pressed colour, and invokes its onClick on a left click.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_Cursor : MonoBehaviour
{
    /// <summary>
    /// x holds the minimum and y the maximum, as passed to Mathf.Clamp.
    /// </summary>
    public Vector2 xClamp;
    public Vector2 yClamp;
    public float speed;
    public Camera camera;
    private Button selectedButton;

    private void Update()
    {
        CursorClickUpdate();
    }

    // Once a frame, as the mouse delta is read per frame.
    private void LateUpdate()
    {
        CursorMovementUpdate();
    }

    private void CursorClickUpdate()
    {
        if (Input.GetMouseButtonDown(0) && selectedButton)
        {
            selectedButton.onClick.Invoke();
        }
    }

    private void CursorMovementUpdate()
    {
        float x = Input.GetAxis("Mouse X") * speed;
        float y = Input.GetAxis("Mouse Y") * speed;

        // The delta is applied to the transform first, then the clamped copy is written back.
        Vector3 position = transform.position += new Vector3(x, y, 0);

        position.x = Mathf.Clamp(position.x, xClamp.x, xClamp.y);
        position.y = Mathf.Clamp(position.y, yClamp.x, yClamp.y);

        transform.position = position;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("UI"))
        {
            // Restores the previous button's colour before a new one is taken.
            if (selectedButton != null)
            {
                selectedButton.image.color = selectedButton.colors.normalColor;
            }

            // TryGetComponent sets selectedButton to null when the collider has no Button.
            if (collision.TryGetComponent<Button>(out selectedButton))
            {
                selectedButton.image.color = selectedButton.colors.pressedColor;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving any UI collider clears the selection, even one that is not the selected button.
        if (collision.gameObject.layer == LayerMask.NameToLayer("UI"))
        {
            if (selectedButton != null)
            {
                selectedButton.image.color = selectedButton.colors.normalColor;
            }

            selectedButton = null;
        }
    }
}
