/*
 * Each read builds a new PastGamesViewModel with the main page's navigation.
 */
using Xamarin.Forms;

namespace Scoreboard
{
	public static class ViewModelLocator
	{
		public static PastGamesViewModel PastGamesViewModel => new PastGamesViewModel(Application.Current.MainPage.Navigation);
	}
}
