/*
 * Saddle-bend operation with separate PreBreak, Reconnect and Execute steps and an IsPreBroken
 * flag.
 */
namespace MepConnection
{
    /// <summary>
    /// 双弯拉抬
    /// </summary>
    public interface IOffsetSaddleBend
    {
        bool IsPreBroken { get; }

        void PreBreak();

        void Reconnect();

        void Execute();
    }
}
