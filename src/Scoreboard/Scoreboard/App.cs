/*
 * Registers the data service as IDataService, then shows the welcome page inside a NavigationPage.
 */
using Scoreboard.Database;
using Xamarin.Forms;

namespace Scoreboard
{
	public class App : Application
	{
		public App()
		{
			DependencyService.Register<IDataService, DataService>();
			MainPage = new NavigationPage(new WelcomePage());
		}
	}
}
