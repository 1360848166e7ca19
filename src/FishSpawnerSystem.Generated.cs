using Unity.Entities;

/// <summary>
/// The part of FishSpawnerSystem that the Entities source generator writes for the ForEach in
/// OnStartRunning: its query, made when the system is created so the system starts running only
/// once a FishSpawner exists, and the job type that the job registration file names.
/// </summary>
public partial class FishSpawnerSystem
{
    private EntityQuery __query_0;

    protected override void OnCreateForCompiler()
    {
        base.OnCreateForCompiler();
        __query_0 = GetEntityQuery(ComponentType.ReadOnly<FishSpawner>());
    }

    /// <summary>The lambda's job; the ForEach runs on the main thread (WithoutBurst, Run).</summary>
    internal struct FishSpawnerSystem_5F62D1D0_LambdaJob_0_Job : IJobChunk
    {
    }
}
