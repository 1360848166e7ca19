/// <summary>
/// Exposes a read-only path string for an editor icon.
/// </summary>
public interface IFHierarchyIcon
{
    string EditorIconPath { get; }
}
