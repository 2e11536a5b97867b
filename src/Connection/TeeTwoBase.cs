using Autodesk.Revit.DB;

namespace Connection
{
    /// <summary>
    ///     Tee-2类T三通连接
    /// </summary>
    public abstract class TeeTwoBase : TeeBase
    {
        /// <summary>
        /// 输入的主管Id
        /// </summary>
        public ElementId InputMasterId { get; protected set; }
    }
}
