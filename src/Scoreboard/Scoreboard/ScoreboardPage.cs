/*
 * Sets up the scoreboard page with a view model that receives the page's navigation, then on every
 * appearance adds a "Remove Ads" toolbar item leading to the settings page, or hides the ad view
 * once ad removal is set.
 */
using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Scoreboard.Controls;


namespace Scoreboard
{
	[XamlCompilation(XamlCompilationOptions.Skip)]
	public partial class ScoreboardPage : ContentPage
	{
		ScoreboardViewModel vm;

        public ScoreboardPage()
        {
            InitializeComponent();
            BindingContext = vm = new ScoreboardViewModel(Navigation);
        }

        void Handle_Focused(object sender, Xamarin.Forms.FocusEventArgs e)
        {
            vm.CurrentScore = string.Empty;
        }

		protected override void OnAppearing()
        {
            base.OnAppearing();

			// OnAppearing runs on each appearance, so dropping a second item first keeps repeated
			// visits from stacking ad items.
			if (ToolbarItems.Count == 2)
			{
				ToolbarItems.RemoveAt(1);
			}

			if (!Settings.Current.IAPAdRemoval)
			{
                var order = ToolbarItemOrder.Primary;
                // On Android the item goes to the overflow menu instead.
                if (Device.OS == TargetPlatform.Android)
                {
                    order = ToolbarItemOrder.Secondary;
                }

                var adsToolbarItem = new ToolbarItem
				{
					Text = "Remove Ads",
                    Order = order
				};

				if (Device.OS == TargetPlatform.iOS)
				{
					adsToolbarItem.Icon = "toolbar_overflow.png";
				}

				adsToolbarItem.Command = new Command(async () =>
				{
                    // On iOS a tap first opens an action sheet, and any answer but "Remove Ads",
                    // Cancel included, ends the command.
                    if (Device.OS == TargetPlatform.iOS)
                    {
                        var action = await Acr.UserDialogs.UserDialogs.Instance.ActionSheetAsync("Options", "Cancel", null, null, new string[] { "Remove Ads" });

                        if(action != "Remove Ads")
                        {
                            return;
                        }
                    }

					await Navigation.PushAsync(new SettingsPage(true));
				});
				ToolbarItems.Add(adsToolbarItem);
			}
			else
			{
				adView.IsVisible = false;
			}
		}
    }
}
