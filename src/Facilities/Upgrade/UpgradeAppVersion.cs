using Autodesk.Revit.DB;

namespace Facilities.Upgrade
{
    /// <summary>
    /// 更新 AppVersion.
    /// </summary>
    public class UpgradeAppVersion : UpgradeBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UpgradeAppVersion" /> class.
        /// </summary>
        /// <param name="document">The document.</param>
        public UpgradeAppVersion(Document document) : base(document)
        {
        }

        /// <summary>
        /// Upgrades this instance.
        /// </summary>
        public override void Upgrade()
        {
            // Revit only allows document changes inside an open transaction, so the write must sit
            // between Start and Commit.
            using (Transaction transaction = new Transaction(this.Document))
            {
                transaction.Start("设置文档的 AppVersion");

                // Writes the running add-in's version into the document, which marks the model as
                // upgraded to this version.
                RevitCommon.DocInfoManager.SetAppVersion(this.Document, AppContext.AppInfo.ProductVersion);

                // If SetAppVersion throws, Commit is skipped and disposing the unfinished
                // transaction rolls the change back.
                transaction.Commit();
            }
        }
    }
}
