// Stand-in for Sirenix Odin Inspector: editor-only attributes, inert at run time.
using System;

namespace Sirenix.OdinInspector
{
    public sealed class PropertySpaceAttribute : Attribute
    {
        public PropertySpaceAttribute(float spaceBefore) { }
    }
    public sealed class EnumToggleButtonsAttribute : Attribute { }
    public sealed class ShowInInspectorAttribute : Attribute { }
    public sealed class HideInEditorModeAttribute : Attribute { }
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
    }
}
