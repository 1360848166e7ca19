/// <summary>
/// Single-method contract for objects that expose a BatchUpdate step.
/// </summary>
public interface IBatchUpdate
{
    void BatchUpdate();
}
