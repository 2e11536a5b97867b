using System.Runtime.CompilerServices;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Common;

namespace RevitCommon
{
    /// <summary>
    /// Вспомогательный класс для работы с <see cref="ISection"/>.
    /// </summary>
    public class SectionUtils
    {
        /// <summary>
        /// Глубокое клонирование объекта.
        /// </summary>
        /// <param name="section">Оригинальный объект.</param>
        /// <returns>Глубокий клон объекта.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ISection Clone( ISection section )
        {
            // The result is null when Clone returns something that is not an ISection; callers get
            // no exception here.
            return section.Clone() as ISection;
        }

        /// <summary>
        /// Создаёт преобразованный клон секции <paramref name="section"/> согласно матрице <paramref name="transform"/>.
        /// </summary>
        /// <remarks>
        /// Для секций вообще в чём особенность - графически секции - объёмные фигуры, 
        /// но концептуально - это только контур. Трансформирование секций выполняется 
        /// посредством трансформирования направлений (а не центра/точки), т.к. концептуально 
        /// центр не в плоскости рисования, а над/под ней.
        /// </remarks>
        /// <param name="section">Исходный объект.</param>
        /// <param name="transform">Матрица преобразования.</param>
        /// <returns>Клон <paramref name="section"/> со свойствами, согласно <paramref name="transform"/>.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ISection CreateTransformed( ISection section, Transform transform )
        {
            section.AssertNotNull(nameof(section));
            transform.AssertNotNull(nameof(transform));

            // Work on a clone so the caller's section is left unchanged.
            ISection newSection = section.Clone() as ISection;
            // Center is moved as a point, so the transform's origin shifts it; directions below
            // ignore the origin.
            newSection.Center = transform.OfPoint(newSection.Center);
            newSection.NormalDirection = transform.OfVector(newSection.NormalDirection);
            // OfVector does not renormalize, so a scaling transform changes the lengths of both
            // direction vectors.
            newSection.TopDirection = transform.OfVector(newSection.TopDirection);

            return newSection;
        }

        /// <summary>
        /// Создаёт новую прямоугольную секцию по данным параметра <paramref name="rectangle"/>.
        /// </summary>
        /// <param name="rectangle">Описатель габаритов секции.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RectSection CreateRectSection( Rectangle3D rectangle )
        {
            rectangle.AssertNotNull(nameof(rectangle));

            // SizeX becomes the section width and SizeY its height, matching BasisY being used as
            // the top direction.
            RectSection newSection = new RectSection(rectangle.SizeX, rectangle.SizeY);
            newSection.Center = rectangle.Center;
            newSection.TopDirection = rectangle.BasisY;
            newSection.NormalDirection = rectangle.Normal;

            return newSection;
        }

        /// <summary>
        /// Создаёт новую круглую секцию по данным параметра <paramref name="circle"/>.
        /// </summary>
        /// <param name="circle">Описатель габаритов секции.</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static RoundSection CreateRoundSection( Circle3D circle )
        {
            circle.AssertNotNull(nameof(circle));

            // The section takes a diameter, so the circle's radius is doubled here; for example,
            // radius 0.5 gives 1.0.
            RoundSection newSection = new RoundSection(circle.GetDiameter());
            newSection.Center = circle.Center;
            newSection.NormalDirection = circle.Normal;
            // BasisY of the circle becomes the top direction, the same convention as for
            // rectangles.
            newSection.TopDirection = circle.BasisY;

            return newSection;
        }
    }
}
