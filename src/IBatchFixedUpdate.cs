/// <summary>
/// Single-method contract for objects that expose a BatchFixedUpdate step.
/// </summary>
public interface IBatchFixedUpdate
{
    void BatchFixedUpdate();
}
