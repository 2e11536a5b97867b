/*
 * Picks the picture for a horizontal or vertical alignment option in a WPF multi-binding, from the
 * chosen alignment and the current picking status. The abstract base loads twelve PNG images once
 * into static fields shared by both sealed converters. It exposes them through protected
 * properties whose names also form the file names. Each converter reads values[0] as the alignment
 * and values[1] as the status. It returns a "refer" image while the status is PickingRefer and an
 * "obj" image otherwise. Unreadable input yields Binding.DoNothing, while an unmatched combination
 * throws.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace MainUi.AlignMepCurve
{
  public abstract class AlignMepImageSourceConverter : IMultiValueConverter
  {
    protected const string PATH = @"resource/image/align_mepcurve/";
    protected const string EXT = ".png";

    /// <summary>
    /// Each path is PATH + property name + EXT; nameof is resolved at compile time, so these
    /// initializers do not depend on the order of the properties. The first one gives
    /// "resource/image/align_mepcurve/horizontal_center_refer.png", which is passed through
    /// MainEntry.GenPackUriExecutingAssembly before becoming a Uri.
    /// </summary>
    static readonly BitmapImage horizontalCenterReferImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(horizontal_center_refer) + EXT)));
    static readonly BitmapImage horizontalCenterObjImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(horizontal_center_obj) + EXT)));
    static readonly BitmapImage horizontalTopObjImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(horizontal_top_obj) + EXT)));
    static readonly BitmapImage horizontalTopReferImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(horizontal_top_refer) + EXT)));
    static readonly BitmapImage horizontalBottomReferImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(horizontal_bottom_refer) + EXT)));
    /// <summary>
    /// The file name comes from horizontal_buttom_obj, so the image read is
    /// "horizontal_buttom_obj.png".
    /// </summary>
    static readonly BitmapImage horizontalBottomObjImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(horizontal_buttom_obj) + EXT)));
    static readonly BitmapImage verticalCenterReferImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(vertical_center_refer) + EXT)));
    static readonly BitmapImage verticalCenterObjImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(vertical_center_obj) + EXT)));
    static readonly BitmapImage verticalTopReferImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(vertical_top_refer) + EXT)));
    static readonly BitmapImage verticalTopObjImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(vertical_top_obj) + EXT)));
    static readonly BitmapImage verticalBottomReferImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(vertical_bottom_refer) + EXT)));
    static readonly BitmapImage verticalBottomObjImage = new BitmapImage(new Uri(MainEntry.GenPackUriExecutingAssembly(PATH + nameof(vertical_bottom_obj) + EXT)));

    /// <summary>
    /// Read-only views over the static images; every converter instance returns the very same
    /// BitmapImage objects.
    /// </summary>
    protected static BitmapImage horizontal_center_refer => horizontalCenterReferImage;

    protected static BitmapImage horizontal_center_obj => horizontalCenterObjImage;

    protected static BitmapImage horizontal_top_obj => horizontalTopObjImage;

    protected static BitmapImage horizontal_top_refer => horizontalTopReferImage;

    protected static BitmapImage horizontal_bottom_refer => horizontalBottomReferImage;

    protected static BitmapImage horizontal_buttom_obj => horizontalBottomObjImage;

    protected static BitmapImage vertical_center_refer => verticalCenterReferImage;

    protected static BitmapImage vertical_center_obj => verticalCenterObjImage;

    protected static BitmapImage vertical_top_refer => verticalTopReferImage;

    protected static BitmapImage vertical_top_obj => verticalTopObjImage;

    protected static BitmapImage vertical_bottom_refer => verticalBottomReferImage;

    protected static BitmapImage vertical_bottom_obj => verticalBottomObjImage;

    [SuppressMessage("ReSharper", "DoNotCallOverridableMethodsInConstructor")]
    protected AlignMepImageSourceConverter(){ }

    /// <summary>
    /// Subclasses receive the multi-binding's values in the order of its child bindings: alignment
    /// first, picking status second.
    /// </summary>
    public abstract object Convert( object[] values, Type targetType, object parameter, CultureInfo culture );

    [SuppressMessage("ReSharper", "NotImplementedExceptionAsResult")]
    public object[] ConvertBack( object value, Type[] targetTypes, object parameter, CultureInfo culture )
    {
      throw new NotImplementedException();
    }
  }

  public sealed class AlignHorizontalPictureConverter : AlignMepImageSourceConverter
  {
    public override object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      // The try covers reading and casting the inputs. Fewer than two values, a null, or a value
      // that cannot be unboxed to the enum raises an exception. The catch turns that exception
      // into Binding.DoNothing, leaving the bound target unchanged.
      try
      {
        var align = (AlignHor) values[ 0 ];
        var status = (AlignMepPickingStatus) values[ 1 ];
        switch ( align )
        {
        case AlignHor.Center:
          switch ( status )
          {
          // PickingRefer selects the "refer" image; NotPicking and PickingMulti share the "obj"
          // image.
          case AlignMepPickingStatus.PickingRefer:
            return horizontal_center_refer;
          case AlignMepPickingStatus.NotPicking:
          case AlignMepPickingStatus.PickingMulti:
            return horizontal_center_obj;
          }

          break;
        case AlignHor.Top:
          switch ( status )
          {
          case AlignMepPickingStatus.PickingRefer:
            return horizontal_top_refer;
          case AlignMepPickingStatus.NotPicking:
          case AlignMepPickingStatus.PickingMulti:
            return horizontal_top_obj;
          }

          break;
        case AlignHor.Bottom:
          switch ( status )
          {
          case AlignMepPickingStatus.PickingRefer:
            return horizontal_bottom_refer;
          case AlignMepPickingStatus.NotPicking:
          case AlignMepPickingStatus.PickingMulti:
            return horizontal_buttom_obj;
          }

          break;
        }
      }
      catch
      {
        return Binding.DoNothing;
      }

      // Reached only when no case returned, such as an alignment or status value outside the
      // listed members. This throw is outside the try, so it reaches the caller instead of
      // becoming Binding.DoNothing.
      throw new InvalidOperationException( nameof(AlignHorizontalPictureConverter) );
    }
  }


  public sealed class AlignVerticalPictureConverter : AlignMepImageSourceConverter
  {
    public override object Convert( object[] values, Type targetType, object parameter, CultureInfo culture )
    {
      try
      {
        var align = (AlignVer) values[ 0 ];
        var status = (AlignMepPickingStatus) values[ 1 ];
        switch ( align )
        {
        // TopBottom is shown with the vertical_center images.
        case AlignVer.TopBottom:
          switch ( status )
          {
          case AlignMepPickingStatus.PickingRefer:
            return vertical_center_refer;
          case AlignMepPickingStatus.NotPicking:
          case AlignMepPickingStatus.PickingMulti:
            return vertical_center_obj;
          }

          break;
        case AlignVer.Top:
          switch ( status )
          {
          case AlignMepPickingStatus.PickingRefer:
            return vertical_top_refer;
          case AlignMepPickingStatus.NotPicking:
          case AlignMepPickingStatus.PickingMulti:
            return vertical_top_obj;
          }

          break;
        case AlignVer.Bottom:
          switch ( status )
          {
          case AlignMepPickingStatus.PickingRefer:
            return vertical_bottom_refer;
          case AlignMepPickingStatus.NotPicking:
          case AlignMepPickingStatus.PickingMulti:
            return vertical_bottom_obj;
          }

          break;
        }
      }
      catch
      {
        return Binding.DoNothing;
      }

      // As in the horizontal converter, an unmatched alignment or status throws to the caller
      // rather than returning Binding.DoNothing.
      throw new InvalidOperationException( nameof(AlignVerticalPictureConverter) );
    }
  }
}
