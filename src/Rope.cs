/*
 * Sets the Obi rope's stretching scale from a shared line length variable. Awake computes the
 * scale from the current length, LineLength_OnValueChanged recomputes it when called with a new
 * length, and Update writes the stored value to the rope every frame.
 */
using Obi;
using Obvious.Soap;
using UnityEngine;

public class Rope : MonoBehaviour
{
    [SerializeField]
    private ObiRope rope;
    [SerializeField]
    private ObiRopeCursor cursor;
    
    [SerializeField] private FloatVariable lineLength;

    private float stretchScale;
    
    [SerializeField] private float percentageElasticity = 0.2f;



    void Awake()
    {
        rope = GetComponent<ObiRope>();
        LineLength_OnValueChanged(lineLength.Value);
    }

    public void LineLength_OnValueChanged(float length)
    {
        cursor = cursor == null ? GetComponent<ObiRopeCursor>() : cursor;
        // Example: length 1.5 with percentageElasticity 0.2 gives a scale of 1.3; any length below
        // 0.2 gives 0.
        stretchScale = Mathf.Clamp(length - percentageElasticity, 0f, Mathf.Infinity);
    }

    // Update is called once per frame
    void Update()
    {
        rope.stretchingScale = stretchScale;
    }
}
