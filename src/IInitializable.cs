/// <summary>
/// Generic contracts for initializing an object from one or two typed values.
/// </summary>
public interface IInitializable<T>
{
    void Initialize(T Value);
}

public interface IInitializable<T, V>
{
    void Initialize(T ValueT, V ValueV);
}
