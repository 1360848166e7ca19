using TMPro;
using UnityEngine;

/// <summary>
/// Scale readout that shows the assigned mass, changing as the scale body moves.
/// </summary>
public class Waga : MonoBehaviour
{
    public Rigidbody hookRbody;
    [SerializeField] private TextMeshPro textMesh;

    private float _mass;
    private Rigidbody _rbody;

    private void Awake()
    {
        _rbody = GetComponent<Rigidbody>();
    }

    public void SetText(float mass)
    {
        _mass = mass;
    }


    private void Update()
    {
        var speed = _rbody.linearVelocity.magnitude;
        // The reading equals the true mass only at rest; e.g. mass 5 at speed 0.4 gives 5 × 0.6 =
        // 3, and from speed 1 on it reads 0.
        var fishKg = _mass * Mathf.Clamp01(1 - speed);

        // Fewer decimals as the number grows: 2 below 10, 1 below 100, and whole kilograms from
        // 100.
        var output = fishKg.ToString("F2");
        if (fishKg >= 10) output = fishKg.ToString("F1");
        if (fishKg >= 100) output = Mathf.Round(fishKg).ToString();

        textMesh.text = output + " kg";
    }
}
