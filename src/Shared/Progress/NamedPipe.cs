/*
 * Wraps named pipes so one object can send text lines to another process, receive lines from one,
 * or both. Sending is a client stream opened by StartSend and written by Send. Receiving is a
 * single-instance server that StartReceive runs asynchronously, raising PipeReceived once per line
 * and with "Cancel" or "Quit" notices. StartReceive, RequestCancelReceive and DisconnectReceive
 * share CancellationTokenSource and the server stream, so stopping works by cancelling the token
 * or closing the stream under a running loop. Dispose stops receiving, closes sending and detaches
 * every handler.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Threading.Tasks;

namespace Shared.Progress
{
    /// <summary>
    /// 命名管道封装类
    /// </summary>
    public class NamedPipe : IDisposable
    {
        /// <summary>
        /// 等待接收消息事件
        /// </summary>
        public event EventHandler<PipeReceivedEventArgs> PipeReceived;
        /// <summary>
        /// 消息接收取消
        /// </summary>
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        /// <summary>
        /// 消息发送状态
        /// </summary>
        public SendingState SendingState { get; private set; } = SendingState.Disconnected;
        /// <summary>
        /// 消息接收状态
        /// </summary>
        public ReceivingState ReceivingState { get; set; } = ReceivingState.Disconnected;
        /// <summary>
        /// 超时
        /// </summary>
        public int Timeout { get; set; } = 0;
        /// <summary>
        /// 消息发送管道
        /// </summary>
        private NamedPipeClientStream _namedPipeClientStream = null;
        /// <summary>
        /// Wraps _namedPipeClientStream; StartSend sets both together and CloseSend clears both.
        /// </summary>
        private StreamWriter _streamWriter = null;
        /// <summary>
        /// 执行消息接收的管道
        /// </summary>
        private NamedPipeServerStream _namedPipeServerStream = null;

        public NamedPipe()
        {

        }

        /// <summary>
        /// 请求取消接收
        /// </summary>
        public void RequestCancelReceive()
        {
            // Does nothing when no receive is running, because StartReceive creates the source and
            // clears it on exit.
            CancellationTokenSource?.Cancel();
        }

        /// <summary>
        /// 开始消息发送
        /// </summary>
        /// <param name="pipeName"></param>
        /// <returns></returns>
        public bool StartSend(string pipeName)
        {
            if (string.IsNullOrEmpty(pipeName))
            {
                throw new ArgumentException("管道名称不能为 null 或空字符串。", nameof(pipeName));
            }

            try
            {
                // "." targets a pipe on the local machine, opened for writing only.
                _namedPipeClientStream = new NamedPipeClientStream(".", pipeName, PipeDirection.Out);
                // A Timeout of zero or less blocks until a server appears; a positive value is a
                // limit in milliseconds, after which Connect throws TimeoutException.
                if (Timeout <= 0)
                {
                    _namedPipeClientStream.Connect();
                }
                else
                {
                    _namedPipeClientStream.Connect(Timeout);
                }
                _streamWriter = PipeClientExtensions.StreamWriter(_namedPipeClientStream);
                SendingState = SendingState.Connected;
            }
            catch (Exception)
            {
                // Resetting the fields keeps Send returning false after a failed connect; the
                // exception still reaches the caller.
                _namedPipeClientStream = null;
                _streamWriter = null;
                SendingState = SendingState.Disconnected;
                throw;
            }

            return true;
        }

        /// <summary>
        /// 发送消息
        /// </summary>
        /// <param name="sendData"></param>
        /// <returns></returns>
        public bool Send(string sendData)
        {
            // Send reports every unusable state as false instead of throwing, so it can be called
            // before StartSend or after CloseSend.
            if (SendingState != SendingState.Connected)
            {
                return false;
            }

            if (_namedPipeClientStream == null)
            {
                return false;
            }

            if (_streamWriter == null)
            {
                return false;
            }

            try
            {
                // WriteLine appends a newline, which is the boundary ReadLineAsync splits on, so
                // text containing newlines arrives as several messages.
                _streamWriter.WriteLine(sendData);
            }
            catch
            {
                // A failed write returns false but leaves SendingState as Connected.
                return false;
            }

            return true;
        }

        /// <summary>
        /// 开始接收消息
        /// </summary>
        /// <param name="pipeName"></param>
        /// <returns></returns>
        public async Task StartReceive(string pipeName)
        {
            // 创建接收取消标记
            CancellationTokenSource = new CancellationTokenSource();
            // Any failure here, including creating a second server for a name this single-instance
            // pipe already holds, faults the returned task after the reset in the catch.
            try
            {
                // 创建管道
                using (_namedPipeServerStream = new NamedPipeServerStream(pipeName, PipeDirection.In, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                using (StreamReader sr = PipeServerExtensions.StreamReader(_namedPipeServerStream))
                {
                    bool connected = true;
                    try
                    {
                        ReceivingState = ReceivingState.WaitConnecting;
                        // Only this wait observes the token; cancelling it here raises "Cancel"
                        // and skips the read loop.
                        await _namedPipeServerStream.WaitForConnectionAsync(CancellationTokenSource.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        PipeReceived?.Invoke(this, new PipeReceivedEventArgs("Cancel"));
                        connected = false;
                    }

                    while (connected)
                    {
                        // The token is checked only between reads; a pending ReadLineAsync is not
                        // cancelled by it, which is why DisconnectReceive also closes the stream.
                        if (CancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }
                        string receiveData;
                        try
                        {
                            ReceivingState = ReceivingState.WaitReceiving;
                            receiveData = await sr.ReadLineAsync();
                        }
                        catch (ObjectDisposedException)
                        {
                            // The stream was closed under the pending read by DisconnectReceive,
                            // which has already reset the state, so the reset below is skipped.
                            return;
                        }
                        catch
                        {
                            // Any other read error ends the loop quietly and falls through to the
                            // normal reset.
                            break;
                        }
                        ReceivingState = ReceivingState.Handling;
                        // A null line means the writer closed its end of the pipe.
                        if (receiveData == null)
                        {
                            PipeReceived?.Invoke(this, new PipeReceivedEventArgs("Quit"));
                            break;
                        }
                        // Handlers run on whatever thread resumes the await, and the next read
                        // waits until they return.
                        PipeReceived?.Invoke(this, new PipeReceivedEventArgs(receiveData));
                    }
                }
            }
            catch (Exception)
            {
                // A failure faults the returned task, after the same reset as below.
                ReceivingState = ReceivingState.Disconnected;
                _namedPipeServerStream = null;
                CancellationTokenSource = null;
                throw;
            }

            // Reached after a cancel, a "Quit", or a read error.
            ReceivingState = ReceivingState.Disconnected;
            _namedPipeServerStream = null;
            CancellationTokenSource = null;
        }

        /// <summary>
        /// 请求断开接收
        /// </summary>
        public void DisconnectReceive()
        {
            // Cancelling first makes a running loop stop at its next check.
            CancellationTokenSource?.Cancel();
            if (ReceivingState != ReceivingState.Disconnected)
            {
                // Disconnect is called only on a connected pipe; Close runs in either case.
                if (_namedPipeServerStream?.IsConnected == true)
                {
                    _namedPipeServerStream.Disconnect();
                }
                _namedPipeServerStream?.Close();
                _namedPipeServerStream = null;
            }
            // The source is cancelled above, so a pending WaitForConnectionAsync ends with "Cancel".
            CancellationTokenSource = null;
            ReceivingState = ReceivingState.Disconnected;
        }

        private void CloseSend()
        {
            // Skips the work when StartSend never succeeded or CloseSend already ran.
            if (SendingState == SendingState.Disconnected)
            {
                return;
            }

            // Each close has its own try so a failing writer close still lets the stream close and
            // the state reset.
            try
            {
                _streamWriter?.Close();
                _streamWriter = null;
            }
            catch
            {

            }

            try
            {
                _namedPipeClientStream?.Close();
                _namedPipeClientStream = null;
            }
            catch
            {

            }

            SendingState = SendingState.Disconnected;
        }

        // ReSharper disable once InconsistentNaming
        private void RemoveAllEventListenerFromPipeReceived()
        {
            if (PipeReceived == null)
            {
                return;
            }
            // The invocation list is a snapshot, so removing handlers while looping over it is
            // sound.
            Delegate[] handlers = PipeReceived.GetInvocationList();
            foreach (Delegate del in handlers)
            {
                if (del is EventHandler<PipeReceivedEventArgs> temp)
                {
                    PipeReceived -= temp;
                }
            }
        }

        /// <summary>
        /// Receiving is stopped before sending is closed, and handlers are detached last so the
        /// "Cancel" notice can still reach them.
        /// </summary>
        public void Dispose()
        {
            DisconnectReceive();
            CloseSend();
            RemoveAllEventListenerFromPipeReceived();
        }
    }
}
