/*
 * An Entry subclass that adds three bindable properties, border colour, font size and placeholder
 * colour, so they can be set from styles, XAML or bindings.
 */
using Xamarin.Forms;

namespace Scoreboard
{
	public class EntryLine : Entry
	{
		#region Constructors

		public EntryLine()
		{
		}

		#endregion

		#region Bindable Properties

		/// <summary>
		/// These defaults apply until a value is set: a black border, the default font's size and
		/// Color.Default for the placeholder.
		/// </summary>
		public static readonly BindableProperty BorderColorProperty         = BindableProperty.Create("BorderColor", typeof(Color), typeof(EntryLine), Color.Black);
		public static readonly BindableProperty FontSizeProperty            = BindableProperty.Create("FontSize", typeof(double), typeof(EntryLine), Font.Default.FontSize);
		public static readonly BindableProperty PlaceholderColorProperty    = BindableProperty.Create("PlaceholderColor", typeof(Color), typeof(EntryLine), Color.Default);		

		#endregion

		#region Properties

		/// <summary>
		/// Each wrapper reads and writes the bindable store, so setting a value in code and binding
		/// it in markup change the same value.
		/// </summary>
		public Color BorderColor
		{
			get { return (Color)GetValue(EntryLine.BorderColorProperty); }
			set { SetValue(EntryLine.BorderColorProperty, value); }
		}

		public double FontSize
		{
			get { return (double)GetValue(EntryLine.FontSizeProperty); }
			set { SetValue(EntryLine.FontSizeProperty, value); }
		}

		public Color PlaceholderColor
		{
			get { return (Color)GetValue(EntryLine.PlaceholderColorProperty); }
			set { SetValue(EntryLine.PlaceholderColorProperty, value); }
		}

		#endregion
	}
}
