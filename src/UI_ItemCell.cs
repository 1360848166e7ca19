/*
 * Holds one inventory grid cell's coordinates and occupancy, tinting its Image white when free and
 * red when occupied whenever IsEmpty is set; GridPosition is written only through Initialize.
 */
using UFS3;
using UnityEngine;
using UnityEngine.UI;

public class UI_ItemCell : MonoBehaviour
{
    private Vector2Int gridPosition;
    public Vector2Int GridPosition
    {
        get { return gridPosition; }
        private set { gridPosition = value; }
    }

    private bool isEmpty = true;

    public bool IsEmpty
    {
        get => isEmpty;
        set
        {
            if (value == true)
                GetComponent<Image>().color = Color.white;
            else
                GetComponent<Image>().color = Color.red;

            isEmpty = value;
        }
    }

    public void Initialize(Vector2Int gridPosition) => GridPosition = gridPosition;
}
