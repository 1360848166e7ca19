/*
 * Predicts a thrown object's path from p = p0 + v·t + ½·g·t², sampling pointsCount instants spaced
 * timeStep apart. Each Update places a ground marker where the sampled path first reaches y = 0,
 * and can also draw the whole path in a LineRenderer. The marker aims from launchPoint toward
 * lookTarget, but the line follows launchPoint.forward, so the two agree only when those
 * directions match.
 */
using UnityEngine;

public class TrajectoryThrow : MonoBehaviour
{
    [Header("References")]
    public LineRenderer lineRenderer;
    public Transform launchPoint;
    public Transform lookTarget;

    public bool lineRenderEnabled;
    public bool targetCylinderEnabled;
    public Transform targetCylinder;

    [Header("Trajectory Settings")]
    public int pointsCount = 30; // Quantidade de pontos da linha
    public float initialVelocity = 15f; // Velocidade inicial do objeto
    public float timeStep = 0.1f; // Intervalo de tempo entre os pontos
    /// <summary>
    /// The field initializer copies Physics.gravity; once serialized, the stored value is used, so
    /// later changes to Physics.gravity are not picked up.
    /// </summary>
    public Vector3 gravity = Physics.gravity; // Gravidade

    void Update()
    {
        DrawCylinderTarget();

        if (lineRenderEnabled) DrawLineTrajectory();
    }

    public Vector3 cylinderPosition => targetCylinder.position;

    void DrawCylinderTarget()
    {
        if (!targetCylinderEnabled)
        {
            targetCylinder.gameObject.SetActive(false);
            return;
        }

        // Only the first sample at or below y = 0 is used; if no sample gets there within
        // pointsCount·timeStep seconds, the marker keeps its previous position and visibility.
        for (int i = 0; i < pointsCount; i++)
        {
            float t = i * timeStep;


            var dir = (lookTarget.position - launchPoint.position).normalized; ;
            Vector3 initialVelocity = dir * this.initialVelocity;
            Vector3 initialPosition = launchPoint.position;

            // Example: horizontal launch from y = 1 at 15 with gravity -9.81 gives y = 1 -
            // 4.905t², which is 0.215 at t = 0.4 and -0.226 at t = 0.5, so the t = 0.5 sample is
            // flattened to y = 0 for the marker.
            Vector3 displacement = initialVelocity * t + 0.5f * gravity * t * t;
            Vector3 position = initialPosition + displacement;

            if (position.y <= 0)
            {
                position.y = 0;
                targetCylinder.transform.position = position;
                targetCylinder.transform.gameObject.SetActive(true);
                return;
            }
        }
    }
    void DrawLineTrajectory()
    {
        lineRenderer.positionCount = pointsCount;

        Vector3 initialPosition = launchPoint.position;
        Vector3 initialVelocity = launchPoint.forward * this.initialVelocity;

        for (int i = 0; i < pointsCount; i++)
        {
            float t = i * timeStep;
            Vector3 position;
            position = initialPosition + initialVelocity * t + 0.5f * gravity * t * t;
            lineRenderer.SetPosition(i, position);
        }
    }
}
