using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The rod's line guides from the reel to the tip, which the line is drawn through.
/// </summary>
public class RodGuides : MonoBehaviour
{
    public List<Transform> Guides = new List<Transform>();
}
