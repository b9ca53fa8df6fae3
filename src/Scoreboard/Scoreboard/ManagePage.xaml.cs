/*
 * Manages either player names or game names, chosen by the ManageType passed in, and gives each
 * user action to a ManageViewModel set as the binding context. Row taps and context menu items
 * both reach the view model's edit and delete commands. The list refreshes whenever the page
 * appears with no items.
 */
using System;
using Xamarin.Forms;

namespace Scoreboard
{
	public enum ManageType
	{
		PlayerNames = 0,
		GameNames = 1
	}

	public partial class ManagePage : ContentPage
	{
		private ManageViewModel vm;

		public ManagePage()
		{
			InitializeComponent();
		}

		public ManagePage(ManageType type)
		{
			InitializeComponent();

			if (type == ManageType.GameNames)
				Title = "Manage Games";
			else
				Title = "Manage Players";
			
			BindingContext = vm = new ManageViewModel(Navigation, type);
		}

		void Handle_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			var listView = sender as ListView;
			if (listView?.SelectedItem == null) return;
			vm.EditCommand.Execute(listView.SelectedItem);
			// Clearing the selection lets the same row be tapped again; the null check above
			// ignores the event this reset raises.
			listView.SelectedItem = null;
		}

		public void OnEdit(object sender, EventArgs e)
		{
			var mi = (MenuItem)sender;
			vm.EditCommand.Execute(mi.CommandParameter);
		}

		public void OnDelete(object sender, EventArgs e)
		{
			var mi = (MenuItem)sender;
			vm.DeleteCommand.Execute(mi.CommandParameter);

		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			if (vm.Items.Count == 0)
			{
				vm.RefreshCommand.Execute(null);
			}
		}
	}
}
