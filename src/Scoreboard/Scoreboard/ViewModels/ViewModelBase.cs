/*
 * Shared view-model base providing navigation, settings, a logger, a lazily resolved data service
 * and a way to run actions on the UI thread.
 */
using MvvmHelpers;
using NLog;
using Scoreboard.Database;
using Xamarin.Forms;

namespace Scoreboard
{
	public class ViewModelBase : BaseViewModel
	{
		public Settings Settings { get; } = Settings.Current;

		IDataService dataService;
		public ViewModelBase(INavigation navigation) => Navigation = navigation;

		protected INavigation Navigation { get; }

		/// <summary>
		/// Resolved from DependencyService on first use, then cached.
		/// </summary>
		public IDataService DataService => dataService ?? (dataService = DependencyService.Get<IDataService>());

		protected static readonly Logger logger = LogManager.GetCurrentClassLogger();

		protected Task InvokeOnMainThread(Action action) => Device.InvokeOnMainThreadAsync(action);
	}
}
