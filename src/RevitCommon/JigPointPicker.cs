/*
 * Lets the user pick one point in the active graphical view while a jig preview follows the mouse.
 * Pick needs an open transaction. It points the view's sketch plane at SketchPlane, creating one
 * on the view plane if none is set. It then hooks global application mouse events and calls
 * Revit's PickPoint. Each mouse move over the Revit window is projected onto the view plane and
 * passed to JigDraw, and the document is regenerated. Whether picking succeeds or throws, the hook
 * is disposed, the view's own sketch plane is restored and the jig's curves are removed.
 */
using System;
using Common;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using Gma.System.MouseKeyHook;
using System.Windows.Forms;
using Autodesk.Revit.Attributes;
using System.IO;
using Autodesk.Revit.UI.Events;
using Autodesk.Revit.ApplicationServices;
using System.Runtime.CompilerServices;

namespace RevitCommon
{
    /// <summary>
    /// Представляет средство интерактивного выбора любой точки на элементе, находящейся на текущем виде в модели.
    /// </summary>
    public class JigPointPicker : PointPickerBase
    {
        /// <summary>
        /// Создаёт экземпляр класса.
        /// </summary>
        /// <param name="uiDoc"><see cref="UIDocument"/> к которой подключён объект этого класса.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JigPointPicker( UIDocument uiDoc )
            : base(uiDoc)
        {
            // Default snap set; callers may replace it through PointSnapType before calling Pick.
            PointSnapType = ObjectSnapTypes.Endpoints | ObjectSnapTypes.Midpoints | ObjectSnapTypes.Nearest |
                ObjectSnapTypes.WorkPlaneGrid | ObjectSnapTypes.Intersections | ObjectSnapTypes.Centers | ObjectSnapTypes.Perpendicular |
                ObjectSnapTypes.Tangents | ObjectSnapTypes.Quadrants | ObjectSnapTypes.Points;

            Prompt = "在当前工作平面上单击拾取一个点";
        }

        private IJigDraw jigDraw;
        /// <summary>
        /// Интерфейс для отрисовки контуров моделиров при перемещении мыши.
        /// </summary>
        public IJigDraw JigDraw
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return jigDraw; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The outgoing jig's temporary curves are deleted before it is replaced, so
                // switching jigs leaves no stale preview elements behind.
                jigDraw?.OnStop();
                jigDraw = value;
            }
        }

        /// <summary>
        /// Filled on first use and then kept, so a later change of active view does not move the
        /// preview or the picking plane.
        /// </summary>
        private Getter<Autodesk.Revit.DB.View> view;
        /// <summary>
        /// Плоскость Revit, в которой будут создаваться детальные элементы для трассировки.
        /// </summary>
        private Autodesk.Revit.DB.View View
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if(!Getter.HasValue(view))
                {
                    Getter.SetValue(ref view, UiDoc.ActiveGraphicalView);
                }
                return view.Value;
            }
        }

        private SketchPlane sketchPlane;
        /// <summary>
        /// Плоскость 3D модели, на которой выполняется подбор точки.
        /// </summary>
        public SketchPlane SketchPlane
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return sketchPlane; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { sketchPlane = value; }
        }

        /// <summary>
        /// Тип предпочитаемой привязки точек.
        /// </summary>
        private ObjectSnapTypes pointSnapType;
        public ObjectSnapTypes PointSnapType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return pointSnapType; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { pointSnapType = value; } 
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool Pick()
        {
            // Pick creates a sketch plane and jig curves, which needs an open transaction, so it
            // refuses to start without one.
            if(!View.Document.IsModifiable)
            {
                throw new InvalidOperationException("文档没有开启事务。");
            }
            PickedPoints.Clear();

            SketchPlane save = View.SketchPlane;
            IKeyboardMouseEvents globalEvent = Hook.AppEvents();
            globalEvent.MouseMoveExt += KeyboardMouseEvent_MouseMoveExt;

            try
            {
                if( SketchPlane == null )
                {
                    Plane plane = PlaneRevit.CreateByNormalAndOrigin(View.ViewDirection, View.Origin);
                    // The new plane passes through the view origin with the view direction as its
                    // normal. It is stored in SketchPlane, so later calls reuse it.
                    SketchPlane = SketchPlane.Create(View.Document, plane);
                }
                View.SketchPlane = SketchPlane;

                // Blocks until the user clicks. A cancel surfaces as an exception that skips the
                // Add below but still runs the finally block.
                XYZ selectedPoint = UiDoc.Selection.PickPoint(PointSnapType, Prompt);
                // The snapped point is flattened onto the view plane, matching the positions the
                // jig was shown during mouse moves.
                XYZ insertPoint = XyzPointUtils.PointProjectOnPlane(selectedPoint, View.Origin, View.ViewDirection);
                PickedPoints.Add(insertPoint);
            }
            finally
            {
                globalEvent.Dispose();
                View.SketchPlane = save;

                CloseJigDraw();
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void KeyboardMouseEvent_MouseMoveExt(object sender, MouseEventExtArgs e)
        {
            // Mouse moves made while another window is in front are ignored.
            IntPtr ptr = PInvoke.GetForegroundWindow();
            if( ptr != Workspace.RevitWindowHandle )
            {
                return;
            }

            // Screen coordinates become model coordinates and are projected onto the view plane,
            // the same way the picked point is.
            XYZ currentPoint = View.ScreenToWorld(e.Location);
            XYZ modelPoint = XyzPointUtils.PointProjectOnPlane(currentPoint, View.Origin, View.ViewDirection);

            try
            {
                // Nothing thrown while redrawing is allowed to leave the hook callback.
                UpdateJigDraw(modelPoint);
            }
            catch( Exception )
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CloseJigDraw()
        {
            JigDraw?.OnStop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateJigDraw( XYZ point )
        {
            point.AssertNotNull(nameof(point));
            try
            {
                JigDraw?.OnUpdatePosition(point);
                // Regenerating makes the newly created preview curves visible while PickPoint is
                // still waiting.
                View.Document.Regenerate();
            }
            catch( Exception )
            {
                // 若遇到无法重生成模型的情况导致错误，需忽略。
            }
        }
    }
}
