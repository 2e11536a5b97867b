/*
 * A ResourceDictionary subclass whose constructor is empty and which adds nothing of its own.
 */
using System.Windows;

namespace MainUi.Theme
{
    public class SoldarixButtonBaseStyle : ResourceDictionary
    {
        public SoldarixButtonBaseStyle()
        {
        }
    }
}
