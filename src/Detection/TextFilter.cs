/*
 * Matches an element wrapper against a search text by checking its name, category, family, symbol
 * and level names in turn.
 */
#region Namespaces

using System;
using Common;
using RevitCommon;

#endregion

namespace Detection;
public class TextFilter : IFilter
{
    public string Text { get; set; }


    public bool Filter(ElemWrap elemWrap)
    {
        elemWrap.AssertNotNull("elemWrap");

        // Checks stop at the first field that matches, so later fields are read only when earlier
        // ones fail.
        if (elemWrap.Name.Contains(Text, true)) return true;

        if (elemWrap.CategoryName.Contains(Text, true)) return true;

        if (elemWrap.FamilyName.Contains(Text, true)) return true;

        if (elemWrap.SymbolName.Contains(Text, true)) return true;

        if (elemWrap.LevelName.Contains(Text, true)) return true;

        return false;
    }
}
