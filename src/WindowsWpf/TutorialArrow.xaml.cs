/*
 * A user control whose markup InitializeComponent loads, carrying a public numeric uID field.
 */
using System.Windows.Controls;

namespace Tutorial.WindowsWpf
{
    /// <summary>
    /// チュートリアルの矢印
    /// </summary>
    public partial class TutorialArrow : UserControl
    {
        public uint uID;

        public TutorialArrow()
        {
            InitializeComponent();
        }
    }
}
