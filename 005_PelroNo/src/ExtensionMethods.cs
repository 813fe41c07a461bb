using System.Collections.Generic;
using System.Windows.Forms;

namespace PelroNo
{
    public static class ExtensionMethods
    {
        /// <summary>
        /// Every control inside the given one, at any depth, parents before their children.
        /// </summary>
        public static IEnumerable<Control> GetAllControls(this Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var grandChild in child.GetAllControls())
                {
                    yield return grandChild;
                }
            }
        }
    }
}
