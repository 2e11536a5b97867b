/*
 * Static helpers that read and write a family name and symbol name pair for each OpeningPipeType
 * in a dictionary owned by the caller. Every getter goes through GetFamilySymbolPair, which
 * rejects OpeningPipeType.None and returns the default pair, with both names null, for a type with
 * no entry. Setters replace the whole pair and keep the other name. Clearing the family name also
 * clears the symbol name.
 */
using Common;
using Wintellect.PowerCollections;
using System.Collections.Generic;

namespace Detection
{
    /// <summary>
    /// 主要处理管道类族和族符 ID 的一组方法。
    /// </summary>
    public static class FamilyManager
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static Pair<string, string> GetFamilySymbolPair(IDictionary<OpeningPipeType, Pair<string, string>> pipeFamilies, OpeningPipeType pipeType)
        {
            // Only None throws. Other types that are missing yield the default pair instead of an
            // error.
            if (pipeType == OpeningPipeType.None)
            {
                throw ExceptionHelper.ArgumentOutOfRange("pipeType", pipeType);
            }

            pipeFamilies.TryGetValue(pipeType, out var pair);

            return pair;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetFamilyName(IDictionary<OpeningPipeType, Pair<string, string>> pipeFamilies, OpeningPipeType pipeType)
        {
            return GetFamilySymbolPair(pipeFamilies, pipeType).First;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetFamilyName(Dictionary<OpeningPipeType, Pair<string, string>> pipeFamilies, OpeningPipeType pipeType, string familyName)
        {
            // An existing pair keeps its symbol name. A new entry starts with a null symbol name.
            if (((IDictionary<OpeningPipeType, Pair<string, string>>)pipeFamilies).ContainsKey(pipeType))
            {
                var pair = pipeFamilies[pipeType];
                pipeFamilies[pipeType] = Pair.Create(familyName, pair.Second);
            }
            else
            {
                pipeFamilies[pipeType] = Pair.Create<string, string>(familyName, null);
            }

            // Example: ("Steel", "DN100") with a null family name becomes (null, "DN100") and then
            // (null, null).
            if (string.IsNullOrEmpty(familyName))
            {
                SetSymbolName(pipeFamilies, pipeType, null);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GetSymbolName(Dictionary<OpeningPipeType, Pair<string, string>> pipeFamilies, OpeningPipeType pipeType)
        {
            return GetFamilySymbolPair(pipeFamilies, pipeType).Second;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void SetSymbolName(Dictionary<OpeningPipeType, Pair<string, string>> pipeFamilies, OpeningPipeType pipeType, string symbolName)
        {
            // An existing pair keeps its family name. A new entry starts with a null family name.
            if (((IDictionary<OpeningPipeType, Pair<string, string>>)pipeFamilies).ContainsKey(pipeType))
            {
                var pair = pipeFamilies[pipeType];
                pipeFamilies[pipeType] = Pair.Create(pair.First, symbolName);
            }
            else
            {
                pipeFamilies[pipeType] = Pair.Create<string, string>(null, symbolName);
            }
        }
    }
}
