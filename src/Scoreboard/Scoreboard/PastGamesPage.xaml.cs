/*
 * Shows past games through a view model that gets this page's Navigation, clears list selection
 * after each tap, and loads games when the page appears only if none are loaded yet.
 */
using Xamarin.Forms;
using Scoreboard.Database;

namespace Scoreboard
{
    public partial class PastGamesPage : ContentPage
    {
        private PastGamesViewModel vm;

        public PastGamesPage()
        {
            InitializeComponent();

            BindingContext = vm = new PastGamesViewModel(Navigation);
        }

        void Handle_ItemTapped(object sender, Xamarin.Forms.ItemTappedEventArgs e)
        {
            var listView = sender as ListView;
            if(listView == null) { return; }

            // Removes the selection highlight after each tap.
            listView.SelectedItem = null;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Returning to the page with games already loaded skips the refresh.
            if(vm.Games.Count == 0)
            {
                vm.RefreshCommand.Execute(null);
            }
        }
    }
}
