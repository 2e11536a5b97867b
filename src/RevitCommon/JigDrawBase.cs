using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Common;
using Common.Collections;

namespace RevitCommon
{
    /// <summary>
    /// Базовый класс для всех JIG-метчиков моделирования.
    /// </summary>
    public abstract class JigDrawBase : IJigDraw
    {
        /// <summary>
        /// Off by default, so detail curves are used, which exist only in the view.
        /// </summary>
        private bool userModelLine;
        /// <summary>
        /// Признак того, что необходимо использовать <see cref="ModelCurve"/> для трассировки.
        /// </summary>
        public bool UseModelLine
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return userModelLine; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { userModelLine = value; }
        }

        private readonly List<CurveElement> jigCurve;
        /// <summary>
        /// Список элементов Revit, трассирующих трубу.
        /// </summary>
        protected List<CurveElement> JigCurveList
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return jigCurve; }
        }

        private readonly View view;
        /// <summary>
        /// Вид, в котором выполняется трассировка.
        /// </summary>
        public View View
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return view; }
        }

        private double angle;
        /// <summary>
        /// Текущий угол поворота JIG-метчика в радианах.
        /// </summary>
        public double Angle
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return angle; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { angle = value; }
        }

        private XYZ basePoint;
        /// <summary>
        /// Относительная базовая точка для трассировки.
        /// </summary>
        public XYZ BasePoint
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return basePoint ?? XYZ.Zero; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { basePoint = value; }
        }

        private XYZ offset;
        /// <summary>
        /// Смещение базовой точки.
        /// </summary>
        public XYZ Offset
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return offset ?? XYZ.Zero; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { offset = value; }
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса.
        /// </summary>
        /// <param name="view">Вид, в котором выполняется трассировка.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected JigDrawBase( View view )
        {
            jigCurve = new List<CurveElement>();
            basePoint = XYZ.Zero;
            offset = XYZ.Zero;

            view.AssertNotNull(nameof(view));
            this.view = view;
        }

        #region Матрица для трассировки в 3D пространстве на видах

        /// <summary>
        /// Возвращает матрицу трансформации для согласования положения контура 
        /// трассируемой фигуры в плоскости расчётов с положением вида <see cref="View"/>.
        /// </summary>
        /// <returns>Матрица трансформирования.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected Transform GetViewTransform()
        {
            Transform result = Transform.Identity;
            // The origin is the world origin projected onto the view plane, so shapes drawn around
            // zero lie in that plane.
            result.Origin = XyzPointUtils.PointProjectOnPlane(XYZ.Zero, View.Origin, View.ViewDirection);
            result.BasisX = View.RightDirection.Normalize();
            result.BasisY = View.UpDirection.Normalize();
            // BasisZ is derived from right and up, giving a right-handed frame even if the view
            // direction disagrees.
            result.BasisZ = result.BasisX.CrossProduct(result.BasisY);

            return result;
        }
        #endregion

        /// <summary>
        /// Создаёт <see cref="CurveElement"/> с учётом ограничений на <see cref="View"/> и настроек модели.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected CurveElement CreateCurveElem( Curve curve )
        {
            if(UseModelLine)
            {
                // Model curves require the view to have a sketch plane; JigPointPicker assigns one
                // before picking.
                return View.Document.Create.NewModelCurve(curve, View.SketchPlane);
            }
            else
            {
                return View.Document.Create.NewDetailCurve(View, curve);
            }
        }

        /// <summary>
        /// Реализация события - изменение положени курсора.
        /// </summary>
        /// <param name="position">Курсор мыши.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnUpdatePosition( XYZ position )
        {
            try
            {
                // Each move replaces the previous outline: old elements are deleted before new
                // ones are created.
                if(!JigCurveList.IsEmpty())
                {
                    View.Document.Delete(JigCurveList.Select(a => a.Id).ToList());
                    JigCurveList.Clear();
                }
                JigCurveList.AddRange(CreateJig(position));
            }
            catch( Exception )
            {
                // The list is emptied on failure so ids that may already be deleted are not
                // deleted again next time.
                JigCurveList.Clear();
                throw;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void OnStop()
        {
            if(JigCurveList.IsEmpty())
            {
                return;
            }
            try
            {
                View.Document.Delete(JigCurveList.Select(a => a.Id).ToList());
            }
            finally
            {
                // Cleared in finally so a failed delete never leaves stale ids for the next call.
                JigCurveList.Clear();
            }
        }

        public abstract IList<CurveElement> CreateJig( XYZ position );

        protected abstract Transform CreateTransform();
    }
}
