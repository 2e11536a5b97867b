namespace System.IO.Pipes
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides named pipe related extension methods.
    /// </summary>
    public static class PipeClientExtensions
    {
        #region Static Methods

        /// <summary>
        /// Creates a <see cref="StreamReader" /> from current named pipe client stream.
        /// </summary>
        /// <param name="pipeClient">The named pipe client.</param>
        /// <returns>The stream reader encapsulates the named pipe client.</returns>
        /// <exception cref="ArgumentNullException">pipeClient is null.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StreamReader StreamReader(this NamedPipeClientStream pipeClient)
        {
            if (pipeClient == null)
            {
                throw new ArgumentNullException("pipeClient");
            }

            // The reader takes over the pipe client. Disposing it also closes the pipe, which then
            // ends any writer built on the same stream.
            return new StreamReader(pipeClient);
        }

        /// <summary>
        /// Creates a <see cref="StreamWriter" /> from current named pipe client stream.
        /// </summary>
        /// <param name="pipeClient">The named pipe client.</param>
        /// <returns>The stream writer encapsulates the named pipe client.</returns>
        /// <exception cref="ArgumentNullException">pipeClient is null.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StreamWriter StreamWriter(this NamedPipeClientStream pipeClient)
        {
            if (pipeClient == null)
            {
                throw new ArgumentNullException("pipeClient");
            }

            // With AutoFlush, every Write or WriteLine reaches the pipe at once. Without it, text
            // waits in the writer's buffer until the buffer fills or the writer is disposed, and a
            // server blocked in ReadLine keeps waiting. Disposing this writer also closes the
            // pipe.
            return new StreamWriter(pipeClient)
            {
                /**
                 * AutoFlush 必须设置为 true，否则，客户端将收不到数据。
                 * 参考于 https://stackoverflow.com/questions/3476093/streamwriter-not-working-over-named-pipes。
                 */
                AutoFlush = true,
            };
        }

        #endregion
    }
}
