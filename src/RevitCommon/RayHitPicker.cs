/*
 * Abstract base for point pickers that narrow the full set of hittable geometry types, ALL_TYPES,
 * to a caller-given subset. It also exposes RawPoint, a cursor position that subclasses update.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace RevitCommon
{
    public abstract class RayHitPicker : PointPickerBase
    {
        readonly List<Type> _allowtypes;
        XYZ _rawpt;

        /// <summary>
        /// 鼠标光标选点时所可能选到的几何体集合
        /// </summary>
        protected abstract ReadOnlyCollection<Type> ALL_TYPES { get; }

        protected RayHitPicker(UIDocument uiDoc, IEnumerable<Type> types = null) : base(uiDoc)
        {
            Prompt = @"在当前工作平面上单击拾取一个点";
            // ALL_TYPES is read here while the base constructor runs, before any derived
            // constructor body. If no given type belongs to it, or none are given, every type is
            // allowed.
            if (types == null || !types.Any(a => ALL_TYPES.Contains(a)))
            {
                _allowtypes = ALL_TYPES.ToList();
            }
            else
            {
                // Types outside ALL_TYPES are dropped; duplicates in the input are kept.
                _allowtypes = types.Where(a => ALL_TYPES.Contains(a)).ToList();
            }
        }

        /// <summary>
        /// 允许光标选到的 Types 集合
        /// </summary>
        public List<Type> AllowTypes => _allowtypes;

        /// <summary>
        /// 随光标实时移动的世界坐标系坐标点
        /// </summary>
        public XYZ RawPoint { get => _rawpt; protected set => _rawpt = value; }
    }
}
