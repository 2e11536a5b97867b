// Stand-in for the host's Autodesk.Windows.RibbonButton (AdWindows): the command it runs is its CommandHandler.
using System.Windows.Input;

namespace Autodesk.Windows
{
    public class RibbonButton : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
    }
}
