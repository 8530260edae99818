/*
 * Shows a page whose OK button completes a caller-assigned task with true.
 */
using System.Threading.Tasks;

using Microsoft.Maui.Controls;

using LanvoTro.Resources.Resources;

namespace LanvoTro.UI.Pages;

public partial class LocationDisclosurePage : ContentPage
{
	public LocationDisclosurePage()
	{
		InitializeComponent();

		OkButton.Clicked += (sender, args) =>
		{
			// TrySetResult ignores repeat taps; nothing happens while no source is assigned.
			TaskCompletionSource?.TrySetResult(true);
		};
	}

	public TaskCompletionSource<bool> TaskCompletionSource { get; set; }
}
