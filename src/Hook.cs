/*
 * Exposes the serialized transform where bait is placed as a read-only property.
 */
using System;
using UnityEngine;
using Random = System.Random;
public class Hook : MonoBehaviour
{
    public Transform baitPlace => _baitPlace;
    
    [SerializeField] private Transform _baitPlace;
    
}
