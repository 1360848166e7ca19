/*
 * Empty MonoBehaviour with no fields or behaviour.
 */
using TriInspector;
using UnityEngine;

public class FishFightController : MonoBehaviour
{

}
