/*
 * Runs the document upgrades in a fixed order: the opening upgrade, which reads the stored app
 * version to choose its path, runs before UpgradeAppVersion.
 */
using System.Runtime.CompilerServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Common;
using RevitCommon;

namespace Facilities.Upgrade
{
    /// <summary>
    /// 版本升级管理器。
    /// </summary>
    public static class UpgradeManager
    {
        /// <summary>
        /// 升级到当前的程序版本。
        /// </summary>
        /// <param name="doc">当前项目。</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Upgrade(Document doc)
        {
            // Fails at once on a null document, before either upgrader is built.
            doc.AssertNotNull(nameof(doc));

            var upgradeOpening = new UpgradeOpening(doc);
            upgradeOpening.Upgrade();

            // Runs only after the opening upgrade has returned, because the two steps are called
            // one after the other.
            var upgradeAppVersion = new UpgradeAppVersion(doc);
            upgradeAppVersion.Upgrade();
        }
    }
}
