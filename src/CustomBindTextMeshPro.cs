/*
 * Soap's TextMeshPro binding with an added serialized integer FloatMultiplier field.
 */
using TMPro;
using UnityEngine;
using Obvious.Soap;

[AddComponentMenu("Soap/Bindings/BindTextMeshPro")]
public class CustomBindTextMeshPro : BindTextMeshPro
{
    public int FloatMultiplier;
}
