/*
 * Backs a resource dictionary in code; its constructor does nothing.
 */
using System.Windows;
using System.Windows.Markup;

namespace ExplorerSupporter
{
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
        }
    }
}
