namespace MepAdjustment
{
    /// <summary>
    /// SameAs copies spacing from an existing reference.
    /// </summary>
    public enum SpacingMethod
    {
        Center,

        Exterior,

        SameAs,

        // Another name of Center, as the riser creation names a spacing measured between centres.
        Interior = Center,
    }

    public enum SpacingOrient
    {
        Horizontal,

        Vertical,
    }
}
