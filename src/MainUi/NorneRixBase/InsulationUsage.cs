/*
 * Two-state choice saying whether insulation is included or left out.
 */
namespace MainUi.NorneRixBase
{
    public enum InsulationUsage
    {
        WithInsulation,
        WithoutInsulation
    }
}
