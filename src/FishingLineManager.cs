/*
 * Builds and removes fishing lines simulated by Obi. CreateLine clones a solver template under
 * this object, hands it to the fishing set and registers it with the shared ObiUpdater. It then
 * instantiates the line prefab for the line type under the solver and announces it through
 * OnFishingLineCreated. KillSolver, reached through the singleton Instance, unregisters and
 * destroys a solver, and Hide destroys the last line created.
 */
using System.Collections.Generic;
using Obi;
using System;
using Unity.Collections;
using UnityEngine;

public class FishingLineManager : MonoBehaviourSingleton<FishingLineManager>
{
    [SerializeField] private ObiSolver solverTemplate;

    /// <summary>
    /// Line prefab for LineType.Spinning; the field below is the one for LineType.Float.
    /// </summary>
    [SerializeField] private FishingLine setSpinningObj;

    [SerializeField] private FishingLine setFloatLineObj;

    /// <summary>
    /// Holds only the most recent line; a second CreateLine overwrites this reference without
    /// destroying the first line.
    /// </summary>
    private FishingLine currentLine;

    public event Action<FishingLine> OnFishingLineCreated;

    [SerializeField] private ObiUpdater _ObiUpdater;
    

    public void CreateLine(LineType lineType, List <Transform> rodGuides, FishingSetController fishingSet)
    {
        // The updater is off while the solver is cloned and parented, and it is back on before the
        // solver joins its list.
        _ObiUpdater.gameObject.SetActive(false);
        var rodTip = fishingSet.AttachedRod.RodTipBone;

        var solver = Instantiate(solverTemplate);
        solver.transform.parent = transform;
        fishingSet.Solver = solver;
       
        _ObiUpdater.gameObject.SetActive(true);
        _ObiUpdater.solvers.Add(solver);
        solver.gameObject.SetActive(true);

        
        switch (lineType)
        {
            case LineType.Spinning:
                Set(rodGuides, setSpinningObj, solver.transform, rodTip );
                break;
            case LineType.Float:
                Set(rodGuides, setFloatLineObj, solver.transform, rodTip);
                break;
            // Other line types leave the solver registered with no line.
            default:
                break;
        }
    }

    public static void KillSolver(ObiSolver solver)
    {
        // Does nothing if no singleton instance exists.
        if (Instance == null)
            return;

        Instance._ObiUpdater.solvers.Remove(solver);
        // This turns off the updater for all of its solvers; the next CreateLine turns it back on.
        Instance._ObiUpdater.gameObject.SetActive(false);
        Destroy(solver.gameObject);
    }

    private void OnRodGearChanged(UFS3.BaseItemData item)
    {
        var rod = (UFS3.RodData)item;
        if (rod && rod.AttachedLine)
        {
            Hide();
        }
        else
        {
            Hide();
        }
    }
 
    private void Set(List<Transform> guides, FishingLine setLineObj, Transform parent, Rigidbody rodTip)
    {
        currentLine = Instantiate(setLineObj, parent);
        // The rod tip's rigidbody and transform anchor the line, and the guides list is passed
        // through unchanged.
        currentLine.Initialize(rodTip.transform, rodTip, guides);
        OnFishingLineCreated?.Invoke(currentLine);
    }

    private void Hide()
    {
        if (currentLine)
            Destroy(currentLine.gameObject);
    }
}
