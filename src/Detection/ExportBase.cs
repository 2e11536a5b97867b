/*
 * Abstract base for exporters of detection result records, plus the ExportData bag they read from.
 * The base holds the export input, picture dimensions, a running record index and an optional
 * progress object. Subclasses implement Export for a whole target path and ExportRecord for one
 * record, and set or read the protected size and index members while doing so.
 */
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Common;

namespace Detection
{
  [CLSCompliant( false )]
  public abstract class ExportBase : IExport
  {
    /// <summary>
    /// Has a public setter and nothing here assigns it, so it stays null until a caller sets it.
    /// </summary>
    private ExternalProgress _externalProgress;

    protected const double ASPECT_RATIO   = 1.082;
    private readonly ExportData _exportData;

    private int _pictureWidth;
    private int _pictureHeight;

    private int _index;

    public abstract void Export( string path );

    public ExternalProgress ExternalProgress
    {
      get
      {
        return _externalProgress;
      }
      set
      {
        _externalProgress = value;
      }
    }

    protected abstract void ExportRecord( IResultRecord record );

    protected ExportBase( ExportData exportData )
    {
      // Checked with AssertNotNull before storing, because the field is readonly and ExportData
      // has no setter to replace it later.
      exportData.AssertNotNull( nameof( exportData ) );

      _exportData = exportData;
    }

    public ExportData ExportData
    {
      get
      {
        return _exportData;
      }
    }

    protected int PictureWidth
    {
      get
      {
        return _pictureWidth;
      }
      set
      {
        _pictureWidth = value;
      }
    }

    protected int PictureHeight
    {
      get
      {
        return _pictureHeight;
      }
      set
      {
        _pictureHeight = value;
      }
    }

    /// <summary>
    /// Running record count that starts at zero. Each ExportRecord override shown here increments
    /// it before checking the record's type.
    /// </summary>
    protected int Index
    {
      get
      {
        return _index;
      }
      set
      {
        _index = value;
      }
    }
  }

  /// <summary>
  /// Mutable input filled in by the caller before export. Records, Result, Doc and Name stay null
  /// until assigned, and nothing here checks them.
  /// </summary>
  public class ExportData
  {
    private bool _exportImage;

    private ICollection<IResultRecord> _records;
    private IResult _result;
    private Document _doc;
    private string _name;

    public bool ExportImage
    {
      get
      {
        return _exportImage;
      }
      set
      {
        _exportImage = value;
      }
    }

    public ICollection<IResultRecord> Records
    {
      get
      {
        return _records;
      }
      set
      {
        _records = value;
      }
    }

    public IResult Result
    {
      get
      {
        return _result;
      }
      set
      {
        _result = value;
      }
    }

    public Document Doc
    {
      get
      {
        return _doc;
      }
      set
      {
        _doc = value;
      }
    }

    public string Name
    {
      get
      {
        return _name;
      }
      set
      {
        _name = value;
      }
    }

    private readonly ICollection<IResultRecord> _imageErrorRecords;
    public ICollection<IResultRecord> ImageErrorRecords
    {
      get
      {
        return _imageErrorRecords;
      }
    }

    /// <summary>
    /// Only ImageErrorRecords is created up front, empty. Callers add to that list because it has
    /// no setter.
    /// </summary>
    public ExportData()
    {
      _imageErrorRecords = new List<IResultRecord>();
    }
  }
}
