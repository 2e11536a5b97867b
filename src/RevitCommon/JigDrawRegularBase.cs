using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Selection;

namespace RevitCommon
{
    /// <summary>
    /// Базовый класс для JIG-метчиков типовых фигур.
    /// </summary>
    public abstract class JigDrawRegularBase : JigDrawBase
    {
        /// <summary>
        /// Укажет привязку точки вставки в заданное место трассируемой фигуры.
        /// </summary>
        /// <param name="rectPosition">Область вставки.</param>
        public abstract void SetBasePoint( RectPosition rectPosition );

        /// <summary>
        /// Создаёт 2D плоскость.
        /// </summary>
        /// <param name="view">Вид Revit, в котором будут инициализированы элементы, представляющие модель.</param>
        protected JigDrawRegularBase( View view )
            : base(view)
        {
            // Diagonals are drawn unless a caller turns them off.
            showDiagonal = true;
        }

        private bool showDiagonal;
        /// <summary>
        /// Признак рисования диагоналей для прямоугольника.
        /// </summary>
        public bool ShowDiagonal
        {
            set { showDiagonal = value; }
            get { return showDiagonal; }
        }
    }
}
