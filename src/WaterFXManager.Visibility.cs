using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;

/// <summary>
/// The visibility half of WaterFXManager: culls the registered effects by their distance to the
/// player camera, so ripple decals spawn only near it.
/// </summary>
public sealed partial class WaterFXManager
{
    /// <summary>
    /// Runs CalculateFXVisibilityJob over the live effects and hands each flipped visibility to its
    /// instance. The job writes the hash maps by indexer, so it runs on one thread.
    /// </summary>
    private void UpdateDecals()
    {
        int count = _fxInstances.Count;
        if (count == 0 || _playerCameraTransform == null)
            return;

        var positions = new NativeArray<float3>(count, Allocator.Temp);
        var hashes = new NativeArray<int>(count, Allocator.Temp);
        int i = 0;
        foreach (var fx in _fxInstances)
        {
            positions[i] = fx.Value.transform.position;
            hashes[i++] = fx.Key;
        }

        new CalculateFXVisibilityJob
        {
            Positions = positions,
            Hashes = hashes,
            CameraPosition = _playerCameraTransform.position,
            CullingDistance = MaxSpawnDistanceFromCamera,
            ChangeMap = _changeMap,
            VisibilityMap = _visibilityMap
        }.Run(count);

        foreach (var fx in _fxInstances)
        {
            if (!_changeMap[fx.Key])
                continue;
            fx.Value.IsVisible = _visibilityMap[fx.Key];
            _changeMap[fx.Key] = false;
        }

        positions.Dispose();
        hashes.Dispose();
    }
}
