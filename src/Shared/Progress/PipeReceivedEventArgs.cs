/*
 * Carries one received line, or the "Cancel" and "Quit" notices, to PipeReceived handlers.
 */
using System;

namespace Shared.Progress
{
    public class PipeReceivedEventArgs : EventArgs
    {
        private readonly string _receivedData;

        public PipeReceivedEventArgs(string receivedData)
        {
            _receivedData = receivedData;
        }
        public string ReceivedData => _receivedData;
    }
}
