using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace CustomControls.MemoryControls
{
    /// <summary>
    /// Interaction logic for MemoryRowControl.xaml
    /// </summary>
    public partial class MemoryRowControl : UserControl
    {
        /// <summary>
        /// constructor
        /// </summary>
        public MemoryRowControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the labels of the eight bytes of this row
        /// </summary>
        /// <returns>byte labels in order</returns>
        public TextBlock[] GetLabels()
        {
            // The list order sets each label's byte index, so position 0 shows the row's first
            // byte and position 7 its last. Each call returns a new array.
            List<TextBlock> labels = new List<TextBlock>() { label_Block0, label_Block1, label_Block2, label_Block3, label_Block4, label_Block5, label_Block6, label_Block7 };
            return labels.ToArray();
        }
    }
}
