/*
 * Registers job reflection data for three job types before they run. Unity calls EarlyInit after
 * assemblies load, and EarlyInit runs CreateJobReflectionData. One try block covers all three
 * calls, so an exception in one skips the calls after it; the exception goes to
 * EarlyInitHelpers.JobReflectionDataCreationFailed instead of propagating from here.
 */
using UnityEngine;
using UnityEngine.Rendering;
using Unity.Burst;
using Unity.Jobs;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Burst.Intrinsics;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Collections;
using Unity.Transforms;

[DOTSCompilerGenerated]
internal class __JobReflectionRegistrationOutput__10551005135889178382
{
    public static void CreateJobReflectionData()
    {
        try
        {
            Unity.Entities.JobChunkExtensions.EarlyJobInit<FishSpawnerSystem.FishSpawnerSystem_5F62D1D0_LambdaJob_0_Job>();
            Unity.Jobs.IJobForExtensions.EarlyJobInit<WaterFXManager.CalculateFXVisibilityJob>();
            Unity.Jobs.IJobForExtensions.EarlyJobInit<Assets.Code.Scripts.VFXManager.CalculateVFXToCameraDistanceJob>();
        }
        catch (System.Exception e)
        {
            Unity.Jobs.EarlyInitHelpers.JobReflectionDataCreationFailed(e);
        }
    }

    [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.AfterAssembliesLoaded)]
    public static void EarlyInit()
    {
        CreateJobReflectionData();
    }
}
