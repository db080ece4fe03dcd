// Stand-in for Syncfusion.Windows.Forms.Tools (Syncfusion Essential Studio, not served here):
// AutoLabel and TextBoxExt as plain WinForms Label / TextBox with the members the designer code sets.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public enum AutoLabelPosition { Left, Top, Custom }

    public class AutoLabel : Label
    {
        public int DY { get; set; }
        public Control LabeledControl { get; set; }
        public AutoLabelPosition Position { get; set; }
    }

    public class TextBoxExt : TextBox, ISupportInitialize
    {
        public Size BeforeTouchSize { get; set; }
        public string ThemeName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }
}
