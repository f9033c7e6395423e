/*
 * Borderless tab item whose empty OnSelected override skips TabItem's own selection handling.
 */
using System.Windows;
using System.Windows.Controls;


namespace WPF
{
	public class EmptyTabItem : TabItem
	{
		public EmptyTabItem()
		{
			this.BorderThickness = new Thickness(0);
		}

		protected override void OnSelected(RoutedEventArgs e)
		{
		}
	}
}
