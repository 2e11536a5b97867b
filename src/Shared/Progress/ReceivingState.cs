/*
 * Four receiving states, with Disconnected as zero, the default value.
 */
namespace Shared.Progress
{
    public enum ReceivingState
    {
        Disconnected,
        WaitConnecting,
        WaitReceiving,
        Handling
    }
}
