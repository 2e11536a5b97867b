/*
 * Holds a mutable pair of a CmdCode and a CmdStage, with the stage defaulting to CmdStage.None
 * when the constructor is given only a code, and formats both for logging.
 */
using System.Runtime.CompilerServices;

namespace Common
{
  public class CmdLogEntry
  {
    private CmdCode code;
    private CmdStage stage;

    [MethodImpl( MethodImplOptions.NoInlining )]
    public CmdLogEntry( CmdCode code, CmdStage stage = CmdStage.None )
    {
      Code = code;
      Stage = stage;
    }

    public CmdCode Code
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return code;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      set
      {
        code = value;
      }
    }

    public CmdStage Stage
    {
      [MethodImpl( MethodImplOptions.NoInlining )]
      get
      {
        return stage;
      }
      [MethodImpl( MethodImplOptions.NoInlining )]
      set
      {
        stage = value;
      }
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public override string ToString()
    {
      // Both values are written through the enums' own ToString, so a default stage shows as
      // "CmdStage: None." at the end.
      return 
        string.Format( "CmdCode: {0}, CmdStage: {1}.", Code, Stage );
    }
  }
}
