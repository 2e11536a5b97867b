/*
 * Port direction, with Undefined at 0 as the default value.
 */
namespace MainUi.PortFilter
{
    public enum PortDirection
    {
        Undefined,

        Import,

        Export
    }
}
