/*
 * Supplies a resource key built from this type and "vistaSplitButtonStyle", under which a
 * split-button style is looked up.
 */
using System.Windows;
using System.Windows.Controls;
using Com.Zenvalor.Phoebe.PhoebeGlobal;
namespace Com.Zenvalor.Phoebe
{
    public class NEButtonResources
    {
        public static ComponentResourceKey VistaSplitButtonStyleKey
        {
            get { return new ComponentResourceKey(typeof(NEButtonResources), "vistaSplitButtonStyle"); }
        }
    }
}
