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

        Interior,
    }

    public enum SpacingOrient
    {
        Horizontal,

        Vertical,
    }
}
