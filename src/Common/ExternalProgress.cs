/*
 * Drives a progress window shown by a separate Progress.exe process, talking to it through a
 * NamedPipe. Settings come in two phases: before Start, Title, Maximum and Value are plain
 * properties. Start launches the process, opens the send and receive pipes and pushes one
 * initialize instruction. After that, those setters throw and SetTitle, SetRange, SetValue and
 * StepIt must be used, each sending an instruction over the pipe. The exposed
 * CancellationTokenSource is cancelled when the child process exits or when it sends a Cancel or
 * Quit instruction, and Close or Dispose tears the pipe down.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Shared.Progress;

namespace Common
{
  public class ExternalProgress : IDisposable
  {
    /// <summary>
    /// Shared with callers through the property below; it is cancelled both from a Task.Run thread
    /// when the process exits and from OnPipeReceived.
    /// </summary>
    private readonly CancellationTokenSource cancellationTokenSource;
    private readonly NamedPipe pipe;
    /// <summary>
    /// Pipe name used for sending to the child; both names are also passed on the child's command
    /// line in StartProcess, so the two uses must match.
    /// </summary>
    private readonly string serverName;
    private readonly string clientName;
    private nint parentHandle;
    private bool isStarted;
    private string title;
    private double maximum;
    private double progressValue;

    public CancellationTokenSource CancellationTokenSource
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return cancellationTokenSource;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public ExternalProgress()
    {
      cancellationTokenSource = new CancellationTokenSource();
      pipe = new NamedPipe();
      serverName = "progressServer";
      clientName = "progressClient";
      // Set through the property before anything is started, so the range is 0 to 100 unless the
      // caller changes Maximum before Start.
      Maximum = 100D;
      pipe.PipeReceived += new EventHandler<PipeReceivedEventArgs>( OnPipeReceived );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    private void OnPipeReceived( object sender, PipeReceivedEventArgs e )
    {
      string receivedData = e.ReceivedData;
      // Incoming text is split with the same "##" separator SendInstruction uses; any instruction
      // not named Cancel or Quit is ignored.
      Instruction instruction = Instruction.FromTransferString( receivedData, "##" );
      if ( instruction.Name.OrdinalEquals( "Cancel", true ) || instruction.Name.OrdinalEquals( "Quit", true ) )
        CancellationTokenSource.Cancel();
    }

    public nint ParentHandle
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return parentHandle;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      private set
      {
        parentHandle = value;
      }
    }

    public bool IsStarted
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return isStarted;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      private set
      {
        isStarted = value;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Start( nint parentHandle )
    {
      // ParentHandle has to be set before calling Start, because StartProcess reads it to build
      // the child's arguments.
      ParentHandle = parentHandle;
      Start();
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Start()
    {
      // The process is launched before the pipes are opened. The initialize instruction carries
      // the Title, Maximum and Value set so far, with Minimum fixed at 0. IsStarted is set only at
      // the end, so if any step throws, the pre-start setters still work.
      StartProcess();
      pipe.StartSend( serverName );
      pipe.StartReceive( clientName );
      ProgressInfo progressInfo = new ProgressInfo();
      progressInfo.Maximum = Maximum;
      progressInfo.Title = Title;
      progressInfo.Minimum = 0.0D;
      progressInfo.Value = Value;
      Instruction initializeInstruction = Instruction.GetInitializeInstruction( progressInfo );
      SendInstruction( initializeInstruction );
      IsStarted = true;
    }

    public string Title
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return title;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      set
      {
        // Pre-start only; after Start the window already has its title, so later changes go
        // through SetTitle.
        if ( IsStarted )
          throw new InvalidOperationException( "进度开始后无法设置标题。" );
        title = value;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void SetTitle( string title )
    {
      if ( !IsStarted )
        throw new InvalidOperationException( "进度开始前无法设置标题。" );
      // Keeps the local copy in step with what the window was told, so Title reads back the latest
      // value.
      this.title = title;
      Instruction titleInstruction = Instruction.GetSetTitleInstruction( title );
      SendInstruction( titleInstruction );
    }

    public double Maximum
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return maximum;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      set
      {
        if ( IsStarted )
          throw new InvalidOperationException( "进度开始后无法设置最大值。" );
        maximum = value;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void SetRange( double maximum )
    {
      if ( !IsStarted )
        throw new InvalidOperationException( "进度开始前无法设置最大值。" );
      // Only the upper bound changes; the lower bound sent is always 0, matching the Minimum used
      // in Start.
      this.maximum = maximum;
      Instruction rangeInstruction = Instruction.GetSetRangeInstruction( 0.0D, maximum );
      SendInstruction( rangeInstruction );
    }

    public double Value
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return progressValue;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      set
      {
        if ( IsStarted )
          throw new InvalidOperationException( "进度开始后无法设置进度值。" );
        progressValue = value;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void SetValue( double value )
    {
      if ( !IsStarted )
        throw new InvalidOperationException( "进度开始前无法设置进度值。" );
      progressValue = value;
      Instruction valueInstruction = Instruction.GetSetValueInstruction( value );
      SendInstruction( valueInstruction );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void StepIt()
    {
      if ( !IsStarted )
        throw new InvalidOperationException( "进度开始前无法步进。" );
      // Adds exactly 1 and re-sends the whole value, so 41 becomes 42; nothing here limits it to
      // Maximum.
      progressValue++;
      Instruction valueInstruction = Instruction.GetSetValueInstruction( progressValue );
      SendInstruction( valueInstruction );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    private void SendInstruction( Instruction instruction )
    {
      string transferString = instruction.ToTransferString( "##" );
      pipe.Send( transferString );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    private void StartProcess()
    {
      Process process = new Process();
      process.StartInfo.FileName = FileUtils.GetProgressExe();
      // With a zero ParentHandle the arguments are "progressServer progressClient"; with a handle
      // such as 1234 they become "progressServer progressClient 1234".
      process.StartInfo.Arguments = ParentHandle == IntPtr.Zero ? serverName + " " + clientName : string.Format( "{0} {1} {2}", serverName, clientName, ParentHandle );
      process.Start();
      // A background task waits for the child to exit and then cancels the token, so the window
      // closing by any means reaches the caller as cancellation.
      Task.Run( () =>
      {
        process.WaitForExit();
        CancellationTokenSource.Cancel();
      } );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    private void CancelPipe()
    {
      // How the pipe is stopped depends on the receive side's state. A receive still waiting for a
      // connection, or one being handled, is asked to cancel. One waiting for data is disconnected
      // if the send side is already disconnected; otherwise a bare "Cancel" string is sent. An
      // already disconnected receive needs nothing, and unknown states throw
      // InvalidOperationException.
      switch ( pipe.ReceivingState )
      {
        case ReceivingState.WaitConnecting:
          pipe?.RequestCancelReceive();
          break;
        case ReceivingState.WaitReceiving:
          switch ( pipe.SendingState )
          {
            case SendingState.Disconnected:
              pipe.DisconnectReceive();
              break;
            case SendingState.Connected:
              pipe.Send( "Cancel" );
              break;
            default:
              throw new InvalidOperationException( "发送管道无状态无效。" );
          }
          break;
        case ReceivingState.Handling:
          pipe.RequestCancelReceive();
          break;
        case ReceivingState.Disconnected:
          break;
        default:
          throw new InvalidOperationException( "接收管道状态无效。" );
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Close()
    {
      // The pipe is stopped before it is disposed; Dispose only forwards here.
      CancelPipe();
      pipe.Dispose();
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Dispose()
    {
      Close();
    }
  }
}
