/*
 * Serializable Soap reference field type that pairs FishFSM assets with FishState values.
 */
using System;
using Obvious.Soap;

namespace SoapCustomVariable
{
    [Serializable]
    public class FishFSMReference : VariableReference<FishFSM, FishState> { }
}
