/*
 * Wraps a button in a user control and re-raises its click as InsertButtonPressed, with the
 * control itself as sender; callers can also attach routed Click handlers to the inner button
 * directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace CustomControls.MemoryControls 
{
	/// <summary>
	/// Interaction logic for InsertButton.xaml
	/// </summary>
	public partial class InsertButton : UserControl 
	{
        public delegate void InsertButtonPressedEventHandler(object sender);
        public event InsertButtonPressedEventHandler InsertButtonPressed;


        public InsertButton()
		{
			InitializeComponent();
		}

        public void AddClickEventHandler(RoutedEventHandler _handler)
        {
            controlButton.Click += _handler;
        }

        public void RemoveClickEventHandler(RoutedEventHandler _handler)
        {
            controlButton.Click -= _handler;
        }

        private void controlButton_Click(object sender, RoutedEventArgs e)
        {
            // Raising is skipped when nobody has subscribed.
            if (InsertButtonPressed != null)
            {
                InsertButtonPressed(this);
            }
        }
	}
}
