// Stand-in for Obvious.Soap.Attributes: inspector-only markers, no behaviour.
using System;

namespace Obvious.Soap.Attributes
{
    /// <summary>
    /// Shows the field in the inspector only when the named member is true (inspector only).
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string conditionName)
        {
            ConditionName = conditionName;
        }

        public string ConditionName { get; }
    }
}
