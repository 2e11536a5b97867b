namespace System.IO.Pipes
{
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Provides named pipe related extension methods.
    /// </summary>
    public static class PipeServerExtensions
    {
        #region Static Methods

        /// <summary>
        /// Creates a <see cref="StreamReader" /> from current named pipe server stream.
        /// </summary>
        /// <param name="pipeServer">The named pipe server.</param>
        /// <returns>The stream reader encapsulates the named pipe server.</returns>
        /// <exception cref="ArgumentNullException">pipeServer is null.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StreamReader StreamReader(this NamedPipeServerStream pipeServer)
        {
            if (pipeServer == null)
            {
                throw new ArgumentNullException("pipeServer");
            }

            // The reader takes over the pipe server. Disposing it closes the pipe, so a writer
            // created over the same server stops working as well.
            return new StreamReader(pipeServer);
        }

        /// <summary>
        /// Creates a <see cref="StreamWriter" /> from current named pipe server stream.
        /// </summary>
        /// <param name="pipeSever">The named pipe server.</param>
        /// <returns>The stream writer encapsulates the named pipe server.</returns>
        /// <exception cref="ArgumentNullException">pipeSever is null.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StreamWriter StreamWriter(this NamedPipeServerStream pipeSever)
        {
            if (pipeSever == null)
            {
                throw new ArgumentNullException("pipeSever");
            }

            // With AutoFlush, each line is pushed to the client as soon as it is written. A client
            // blocked in ReadLine would otherwise wait until the buffer filled or the writer was
            // disposed. Disposing the writer closes the server stream too.
            return new StreamWriter(pipeSever)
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
