// Stand-in for Windows CE's Microsoft.WindowsCE.Forms assembly: only the soft keyboard
// (InputPanel) that COM Messenger uses. There is no soft keyboard here; Enabled only records
// whether the program asked for it to be shown.
using System;
using System.ComponentModel;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel : Component
    {
        public InputPanel(IContainer container)
        {
            container.Add(this);
        }

        public bool Enabled { get; set; }
    }
}
