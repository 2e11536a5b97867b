/*
 * Holds a red, green and blue triple as plain ints so that a Revit Color can be serialized and
 * rebuilt. An instance comes from a Color through the constructor or FromRevitColor, or from a
 * SerializationInfo through the protected constructor. ToRevitColor turns it back into a Color.
 * The static FromRevitColor turns an invalid color into null, and the static ToRevitColor turns
 * null into Color.InvalidColorValue, so the pair round-trips the invalid case.
 */
using Autodesk.Revit.DB;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using Common;

namespace RevitCommon
{
  [Serializable]
  public class ColorModel : ISerializable
  {
    /// <summary>
    /// Leaves all three channels at 0, which is black, until the properties are set.
    /// </summary>
    [MethodImpl( MethodImplOptions.NoInlining )]
    public ColorModel()
    {
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public ColorModel( Color color )
    {
      ArgumentHelperExtensions.AssertNotNullAndValid( color, "color" );

      this.Red = color.Red;
      this.Green = color.Green;
      this.Blue = color.Blue;
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public void Deconstruct( out int red, out int green, out int blue )
    {
      red = this.Red;
      green = this.Green;
      blue = this.Blue;
    }


    public int Red { get; set; }

    public int Green { get; set; }

    public int Blue { get; set; }


    [MethodImpl( MethodImplOptions.NoInlining )]
    public Color ToRevitColor()
    {
      // Each channel is cast to byte, and in an unchecked context only the low 8 bits survive, so
      // a Red of 300 becomes 44.
      return new Color( ( byte )this.Red, ( byte )this.Green, ( byte )this.Blue );
    }


    #region ====  ISerializable 成员：序列化 ====

    [MethodImpl( MethodImplOptions.NoInlining )]
    [System.Security.Permissions.SecurityPermission(
      System.Security.Permissions.SecurityAction.Demand,
      SerializationFormatter = true )]
    public void GetObjectData( SerializationInfo info,
      StreamingContext context )
    {
      // These key names must match the ones that the protected deserialization constructor reads,
      // or deserialization will not find the values.
      info.AddValue( "Red", this.Red );
      info.AddValue( "Green", this.Green );
      info.AddValue( "Blue", this.Blue );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    protected ColorModel( SerializationInfo info,
      StreamingContext context )
    {
      this.Red = info.GetInt32( "Red" );
      this.Green = info.GetInt32( "Green" );
      this.Blue = info.GetInt32( "Blue" );
    }

    #endregion // ==== ISerializable 成员 ====


    [MethodImpl( MethodImplOptions.NoInlining )]
    public static ColorModel FromRevitColor( Color color )
    {
      if( ! ColorUtils.IsValid( color ) )
      {
        return null;
      }
      return new ColorModel( color );
    }

    [MethodImpl( MethodImplOptions.NoInlining )]
    public static Color ToRevitColor( ColorModel colorModel )
    {
      if( colorModel == null )
      {
        return Color.InvalidColorValue;
      }
      return colorModel.ToRevitColor();
    }
  }
}
