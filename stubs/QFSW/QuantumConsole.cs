// Stand-in for QFSW Quantum Console: command attributes, inert here (there is no console).
using System;

namespace QFSW.QC
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true)]
    public sealed class CommandAttribute : Attribute
    {
        public CommandAttribute() { }
        public CommandAttribute(string alias) { }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class CommandDescriptionAttribute : Attribute
    {
        public CommandDescriptionAttribute(string description) { }
    }
}
