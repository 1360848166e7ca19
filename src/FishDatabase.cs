/*
 * Stores fish data assets and hands out copies by ID: a lookup scans the array in order and
 * returns a clone of the first match, or null when no entry matches.
 */
using UnityEngine;
using PhysicsMaterial = ECM2.PhysicsMaterial;
using QFSW.QC;
using UnityEngine.UIElements;
using NWH.DWP2.WaterData;
using Obvious.Soap;

[CreateAssetMenu(fileName = "FishDatabase", menuName = "Scriptable Objects/FishDatabase")]
public class FishDatabase : ScriptableObject
{
    public FishData[] FishData;

    //----------------------------------------------
    //----------------------------------------------

    public FishData GetNewInstanceByID(int id)
    {
        foreach (FishData fishData in FishData)
        {
            if (id == fishData.ID)
            {
                return Instantiate(fishData);
            }
        }

        return null;
    }

    public void ValidateIDs()
    {
        for (int i = 0; i < FishData.Length; i++)
        {
            // After this runs, each ID equals its array index, so no two entries share an ID.
            FishData[i].ID = i;
        }
    }
}
