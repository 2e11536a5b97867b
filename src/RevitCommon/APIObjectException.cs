/*
 * Base for exceptions that carry the Revit API objects involved in a failure. Each public
 * constructor copies the params array into a private list, which derived types read through
 * ApiObjects. GetMessage is a static helper that returns a hint only for one specific pair of
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Common;
using NLog;
using System.Text;

namespace RevitCommon
{
    /// <summary>
    /// <see cref="APIObject"/>异常。
    /// </summary>
    [Serializable]
    public abstract class APIObjectException : NaiveException
    {
        /// <summary>
        /// Built from the constructor's params array, so calling with no objects gives an empty
        /// list.
        /// </summary>
        private readonly List<APIObject> _apiObjects;

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="objs"></param>
        public APIObjectException(params APIObject[] objs)
        {
            // The array is copied, so later changes to the caller's array do not reach this
            // exception.
            _apiObjects = objs.ToList();
        }

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="objs"></param>
        public APIObjectException(string msg, params APIObject[] objs) : base(msg) => _apiObjects = objs.ToList();

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="innerException"></param>
        /// <param name="objs"></param>
        public APIObjectException(string msg, Exception innerException, params APIObject[] objs) : base(msg, innerException) =>
            _apiObjects = objs.ToList();

        /// <summary>
        /// 构造函数。
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected APIObjectException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {

        }

        /// <summary>
        /// API对象集合。
        /// </summary>
        protected List<APIObject> ApiObjects => _apiObjects;
        /// <summary>
        /// Returns an empty string unless exactly two objects are passed and one is an Arc and one
        /// a Point. For example, [Arc, Point] yields the hint and [Arc, Arc] yields "".
        /// </summary>
        protected static string GetMessage(params APIObject[] objs)
        {
            StringBuilder sb = new StringBuilder();
            if (objs.Length == 2)
            {
                // With exactly two objects, one Arc and one Point means the other object is not an
                // Arc, and the Point check below decides.
                if (objs.Count(a => a is Arc) == 1)
                {
                    if (objs.Count(a => a is Point) == 1)
                    {
                        sb.Append(" - 传入了一个圆弧、一个点，可能是因为点刚好位置圆弧的圆心法线内。");
                    }
                }
            }
            // An empty builder gives string.Empty, so callers can append the result without a null
            // check.
            return sb.ToString();
        }
    }
}
