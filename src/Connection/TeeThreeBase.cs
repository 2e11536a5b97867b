namespace Connection
{
    /// <summary>
    ///     三管三通的基类
    /// </summary>
    public abstract class TeeThreeBase : TeeBase
    {
    }
}
