/*
 * Help panel user control whose AdvancedViewEnabled setter switches the advanced view on or off
 * for every RWControl placed in the gridScroll grid and relabels the toggle button with the
 * ShowLess or ShowMore resource. After pushing the flag to the controls, it sets every row of the
 * grid to one common height so the rows follow the controls.
 */
using System.Windows;
using System.Windows.Controls;

namespace TextDemoControl.Help
{
    /// <summary>
    /// Interaction logic for TEXTdemoHelp_en.xaml
    /// </summary>
    public partial class TEXTdemoHelp_en : UserControl
    {
        private bool m_advancedView = false;
        public bool AdvancedViewEnabled 
        { 
            get 
            { 
                return this.m_advancedView; 
            } 
            set 
            { 
                this.m_advancedView = value;

                if (m_advancedView)
                {
                    this.button_AdvancedView.Content = this.FindResource("ShowLess");
                }
                else
                {
                    this.button_AdvancedView.Content = this.FindResource("ShowMore");
                }

                // Only the first RWControl's Height is read, after its AdvancedView has been set,
                // and every row gets that value; if the grid holds no RWControl it stays 0 and all
                // rows get zero height.
                double singleControlHeight = 0;
                for (int i = 0; i < this.gridScroll.Children.Count; i++)
                {
                    if (this.gridScroll.Children[i] is CustomControls.MemoryControls.RWControl)
                    {
                        (this.gridScroll.Children[i] as CustomControls.MemoryControls.RWControl).AdvancedView = this.m_advancedView;
                        if (singleControlHeight == 0)
                            singleControlHeight = (this.gridScroll.Children[i] as CustomControls.MemoryControls.RWControl).Height;
                    }            
                }

                for (int i = 0; i < this.gridScroll.RowDefinitions.Count; i++)
			    {
			         this.gridScroll.RowDefinitions[i].Height = new GridLength(singleControlHeight);
			    }
         
            } 
        } 

        public TEXTdemoHelp_en()
        {
            this.InitializeComponent();
        }
    }
}
