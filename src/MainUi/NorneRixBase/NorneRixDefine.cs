/*
 * Climbing method choice, plus obsolete flags where EnumEditable is Editable and Selectable
 * together.
 */
using System;

namespace MainUi.NorneRixBase
{
    public enum ClimbingMethod
    {
        AddingVertical,

        ChangingTilt
    }

    [Obsolete]
    [Flags]
    public enum OptionItemControlEditableFlags
    {
        Undefined = 0,

        Editable = 1,

        Selectable = 1 << 1,

        EnumEditable = Editable | Selectable
    }
}
