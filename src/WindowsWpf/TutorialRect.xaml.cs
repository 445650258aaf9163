/*
 * A user control whose markup InitializeComponent loads, carrying a public numeric uID field.
 */
using System.Windows.Controls;

namespace Tutorial.WindowsWpf
{
    /// <summary>
    /// チュートリアルの強調枠
    /// </summary>
    public partial class TutorialRect : UserControl
    {
        public uint uID;

        public TutorialRect()
        {
            InitializeComponent();
        }
    }
}
