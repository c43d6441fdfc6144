/*
 * Start panel holding the three demo-launch buttons. The owning window attaches its own click
 * handlers through AddClickEventHandlers and can later detach them with RemoveClickEventHandlers.
 */
namespace iIDDemo2013_Main
{
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Markup;

	/// <summary>
	/// Interaction logic for ButtonPanel.xaml
	/// </summary>
	public partial class ButtonPanel : UserControl
	{
		public ButtonPanel()
		{
			this.InitializeComponent();
		}
		public void AddClickEventHandlers(RoutedEventHandler _handlerScan,RoutedEventHandler _handlerText,RoutedEventHandler _handlerTELID)
		{
			this.button_ScanDemo.Click += _handlerScan;
			this.button_TextDemo.Click += _handlerText;
			this.button_TELIDDemo.Click += _handlerTELID;
		}
		/// <summary>
		/// Detaching works only for the delegates that were added; passing other delegates leaves
		/// the existing handlers in place.
		/// </summary>
		public void RemoveClickEventHandlers(RoutedEventHandler _handlerScan, RoutedEventHandler _handlerText, RoutedEventHandler _handlerTELID)
		{
			this.button_ScanDemo.Click -= _handlerScan;
			this.button_TextDemo.Click -= _handlerText;
			this.button_TELIDDemo.Click -= _handlerTELID;
		}
	}
}
