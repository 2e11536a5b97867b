using Autodesk.Revit.DB;
using Common;

namespace Facilities.Upgrade
{
    /// <summary>
    /// 文档升级基类.
    /// </summary>
    public abstract class UpgradeBase : IUpgrade
    {
        /// <summary>
        /// The document is fixed for the life of the object; each upgrade step works on one
        /// document only.
        /// </summary>
        private readonly Document m_document;

        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeBase" /> class.
        /// </summary>
        /// <param name="document">The document.</param>
        protected UpgradeBase(Document document)
        {
            // A document is required at construction so every Upgrade implementation can use
            // Document without a null check.
            document.AssertNotNull("document");
            this.m_document = document;
        }

        /// <summary>
        /// 获得文档.
        /// </summary>
        /// <value>The document.</value>
        public Document Document
        {
            get { return this.m_document; }
        }

        /// <summary>
        /// Upgrades this instance.
        /// </summary>
        public abstract void Upgrade();
    }
}
