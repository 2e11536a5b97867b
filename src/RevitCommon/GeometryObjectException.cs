/*
 * Geometry-specific APIObjectException that accepts only GeometryObject arguments and exposes them
 * as a cached read-only collection. Message extends the base message with a hint when the objects
 * are exactly one Arc and one Point.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using NLog;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace RevitCommon
{
    /// <summary>
    /// Revit几何异常。
    /// </summary>
    [Serializable]
    public class GeometryObjectException : APIObjectException
    {
        /// <summary>
        /// Empty until GeometryObjects is first read.
        /// </summary>
        private Getter<ReadOnlyCollection<GeometryObject>> _objs;

        public GeometryObjectException(params GeometryObject[] objs) : base(objs)
        {
        }

        public GeometryObjectException(string msg, params GeometryObject[] objs) : base(msg, objs)
        {
        }

        public GeometryObjectException(string msg, Exception innerException, params GeometryObject[] objs) : base(msg, innerException, objs)
        {
        }

        protected GeometryObjectException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public ReadOnlyCollection<GeometryObject> GeometryObjects
        {
            get
            {
                // The first read casts the stored objects and keeps a read-only list, and later
                // reads return that stored list. The cast succeeds because every constructor only
                // accepts GeometryObject arrays.
                if (!Getter.HasValue(_objs))
                {
                    return Getter.SetValue(ref _objs, ApiObjects.Cast<GeometryObject>().ToList().AsReadOnly()).Value;
                }
                return Getter.GetValue(_objs);
            }
        }

        public override string Message
        {
            get
            {
                // A blank base message adds no prefix; otherwise " - " is appended. With any
                // objects other than an Arc and a Point, the message therefore ends in a bare " -
                // ".
                string msg = Common.StringExt.IsNullOrWhiteSpace(base.Message) ? string.Empty : base.Message + " - ";

                // For example, "点不在曲线内" with [Arc, Point] becomes "点不在曲线内 - 传入了一个圆弧、一个点…", while
                // two Arcs leave just "点不在曲线内 - ".
                if (GeometryObjects.Count == 2)
                {
                    if (GeometryObjects.Count(a => a is Arc) == 1)
                    {
                        if (GeometryObjects.Count(a => a is Point) == 1)
                        {
                            msg += "传入了一个圆弧、一个点，可能是因为点刚好位于圆弧的圆心法线内。";
                        }
                    }
                }
                return msg;
            }
        }
    }
}
