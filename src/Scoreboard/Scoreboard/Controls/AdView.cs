/*
 * Empty Xamarin.Forms view with no properties or behavior of its own.
 */
using Xamarin.Forms;

namespace Scoreboard.Controls
{
	public class AdView : View
	{
		public AdView()
		{
		}
	}
}
