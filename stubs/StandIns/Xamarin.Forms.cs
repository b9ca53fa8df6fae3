// Stand-in for Xamarin.Forms, the app's host UI framework: pages, views, cells, bindings and navigation,
// run as a phone would run them, without laying out or drawing anything. Sizes, colours, fonts and
// layout options are kept as values. Only the members the app calls, plus what the phone stand-in uses.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Input;

namespace Xamarin.Forms
{
    public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }
    public enum FontAttributes { None, Bold, Italic }
    public enum TextAlignment { Start, Center, End }
    public enum LayoutOptions { Start, Center, End, Fill, StartAndExpand, CenterAndExpand, EndAndExpand, FillAndExpand }
    public enum StackOrientation { Vertical, Horizontal }
    public enum TableIntent { Menu, Settings, Form, Data }
    public enum ToolbarItemOrder { Default, Primary, Secondary }
    public enum ListViewCachingStrategy { RetainElement, RecycleElement }
    public enum GridUnitType { Absolute, Star, Auto }

    public readonly record struct Color(string Value)
    {
        public static Color Default => new("Default");
        public static Color Black => new("#000000");
        public static Color Gray => new("#808080");
        public static Color FromHex(string hex) => new("#" + hex.TrimStart('#'));
    }

    public readonly record struct Thickness(double Left, double Top, double Right, double Bottom);

    public readonly record struct GridLength(double Value, GridUnitType GridUnitType);

    public readonly struct Font
    {
        public static Font Default => new();
        public double FontSize => -1;
    }

    public class RowDefinition { public GridLength Height { get; set; } }
    public class ColumnDefinition { public GridLength Width { get; set; } }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ContentPropertyAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }

    public class Command : ICommand
    {
        readonly Action<object> execute;
        public Command(Action execute) : this(_ => execute()) { }
        public Command(Action<object> execute) => this.execute = execute;
        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute(parameter);
    }

    public class Command<T> : Command
    {
        public Command(Action<T> execute) : base(o => execute((T)o)) { }
    }

    public static class DependencyService
    {
        static readonly Dictionary<Type, Lazy<object>> services = new();
        public static void Register<T, TImpl>() where TImpl : T, new() => services[typeof(T)] = new(() => new TImpl());
        /// <summary>
        /// Only types registered through Register are found here. The library also discovers
        /// implementations marked with its Dependency assembly attribute.
        /// </summary>
        public static T Get<T>() where T : class => services.TryGetValue(typeof(T), out var service) ? (T)service.Value : null;
    }

    public static class Device
    {
        static readonly MainThread mainThread = new();
        /// <summary>
        /// This stub always reports Android. The library reports the platform the app is running
        /// on.
        /// </summary>
        public static TargetPlatform OS => TargetPlatform.Android;
        public static void BeginInvokeOnMainThread(Action action) => mainThread.Post(_ => action(), null);

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            var done = new TaskCompletionSource();
            BeginInvokeOnMainThread(() =>
            {
                try { action(); done.SetResult(); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        // The phone's part: hands a user's action to the main thread; returns when all the work it set going has ended.
        public static void Run(Action action) => mainThread.Run(action);
    }

    sealed class MainThread : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new();
        readonly object gate = new();
        int pending;
        Exception failure;

        public MainThread() => new Thread(Loop) { IsBackground = true, Name = "Main" }.Start();

        void Loop()
        {
            SetSynchronizationContext(this);
            foreach (var work in queue.GetConsumingEnumerable())
            {
                try { work(); }
                catch (Exception e) { failure ??= e; }
                OperationCompleted();
            }
        }

        public override void Post(SendOrPostCallback callback, object state)
        {
            OperationStarted();
            queue.Add(() => callback(state));
        }

        public override void OperationStarted() { lock (gate) pending++; }

        public override void OperationCompleted()
        {
            lock (gate)
                if (--pending == 0) Monitor.PulseAll(gate);
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Run(Action action)
        {
            Post(_ => action(), null);
            lock (gate)
                while (pending > 0) Monitor.Wait(gate);
            var error = Interlocked.Exchange(ref failure, null);
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Throw(error);
        }
    }

    public sealed class BindableProperty
    {
        BindableProperty(object defaultValue) => DefaultValue = defaultValue;
        public object DefaultValue { get; }
        public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue) => new(defaultValue);
    }

    public class BindableObject
    {
        readonly Dictionary<BindableProperty, object> values = new();
        readonly Dictionary<string, BindingExpression> bindings = new();
        object bindingContext;
        bool hasOwnContext;

        public object GetValue(BindableProperty property) => values.TryGetValue(property, out var value) ? value : property.DefaultValue;
        /// <summary>
        /// SetValue only stores the value here, and Create ignores the property's name and types.
        /// The library's BindableObject also raises PropertyChanged and runs the property's change
        /// callbacks.
        /// </summary>
        public void SetValue(BindableProperty property, object value) => values[property] = value;

        // Attached properties from XAML (Grid.Row, NavigationPage.BackButtonTitle), kept as written.
        public Dictionary<string, string> Attached { get; } = new();

        public object BindingContext
        {
            get => hasOwnContext ? bindingContext : (this as Element)?.Parent?.BindingContext;
            set
            {
                bindingContext = value;
                hasOwnContext = true;
                ApplyBindings();
            }
        }

        internal void SetBinding(PropertyInfo property, Binding binding)
        {
            bindings[property.Name] = new BindingExpression(this, property, binding);
            bindings[property.Name].Apply(BindingContext);
        }

        // A value that reaches a two-way target property (an entry's text) goes back to its source.
        protected void UpdateSource(object value, [System.Runtime.CompilerServices.CallerMemberName] string property = null)
        {
            if (bindings.TryGetValue(property, out var binding)) binding.UpdateSource(value);
        }

        internal void ApplyBindings()
        {
            foreach (var binding in bindings.Values) binding.Apply(BindingContext);
            foreach (var child in (this as Element)?.LogicalChildren ?? [])
                child.ApplyBindings();
        }
    }

    public class Element : BindableObject
    {
        Element parent;

        public Element Parent
        {
            get => parent;
            set
            {
                parent = value;
                ApplyBindings();
            }
        }

        public virtual IEnumerable<Element> LogicalChildren => [];

        protected T Adopt<T>(T child) where T : Element
        {
            if (child != null) child.Parent = this;
            return child;
        }

        protected ObservableCollection<T> ChildList<T>() where T : Element
        {
            var list = new ObservableCollection<T>();
            list.CollectionChanged += (_, e) =>
            {
                foreach (Element child in e.NewItems ?? Array.Empty<Element>()) Adopt(child);
            };
            return list;
        }
    }

    public class FocusEventArgs : EventArgs { }

    public class VisualElement : Element
    {
        public bool IsVisible { get; set; } = true;
        public Color BackgroundColor { get; set; }
        public ResourceDictionary Resources { get; set; } = new();
        public event EventHandler<FocusEventArgs> Focused;

        /// <summary>
        /// This stub always raises Focused and returns true. The library asks the platform for
        /// focus, returns whether it was granted, and raises Focused only once focus is really
        /// gained.
        /// </summary>
        public bool Focus()
        {
            Focused?.Invoke(this, new FocusEventArgs());
            return true;
        }
    }

    public class ResourceDictionary : Dictionary<string, object> { }

    public class View : VisualElement
    {
        public Thickness Margin { get; set; }
        public LayoutOptions HorizontalOptions { get; set; }
        public LayoutOptions VerticalOptions { get; set; }
    }

    public class Label : View
    {
        public string Text { get; set; }
        public double FontSize { get; set; }
        public FontAttributes FontAttributes { get; set; }
        public string FontFamily { get; set; }
        public Color TextColor { get; set; }
        public TextAlignment VerticalTextAlignment { get; set; }
    }

    public class Entry : View
    {
        string text;

        public string Text
        {
            get => text;
            set => UpdateSource(text = value);
        }

        public string Placeholder { get; set; }
    }

    public class Button : View
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public void SendClicked() => Command?.Execute(CommandParameter);
    }

    [ContentProperty(nameof(Children))]
    public class Layout : View
    {
        public Layout() => Children = ChildList<View>();
        public IList<View> Children { get; }
        public Thickness Padding { get; set; }
        public override IEnumerable<Element> LogicalChildren => Children;
    }

    public class StackLayout : Layout
    {
        public StackOrientation Orientation { get; set; }
    }

    public class Grid : Layout
    {
        public List<RowDefinition> RowDefinitions { get; } = new();
        public List<ColumnDefinition> ColumnDefinitions { get; } = new();
        public double RowSpacing { get; set; }
        public double ColumnSpacing { get; set; }
    }

    public class MenuItem : Element
    {
        public string Text { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }
        public bool IsDestructive { get; set; }
        public event EventHandler Clicked;

        public void Activate()
        {
            Clicked?.Invoke(this, EventArgs.Empty);
            Command?.Execute(CommandParameter);
        }
    }

    public class ToolbarItem : MenuItem
    {
        public ToolbarItemOrder Order { get; set; }
        public string Icon { get; set; }
    }

    public class Cell : Element
    {
        public Cell() => ContextActions = ChildList<MenuItem>();
        public IList<MenuItem> ContextActions { get; }
        public double Height { get; set; }
        public override IEnumerable<Element> LogicalChildren => ContextActions;
        public virtual void OnTapped() => (Parent as ListView)?.NotifyRowTapped(this);
    }

    public class TextCell : Cell
    {
        public string Text { get; set; }
        public string Detail { get; set; }
        public Color TextColor { get; set; }
        public ICommand Command { get; set; }
        public object CommandParameter { get; set; }

        public override void OnTapped()
        {
            base.OnTapped();
            Command?.Execute(CommandParameter);
        }
    }

    public class SwitchCell : Cell
    {
        public string Text { get; set; }
        public bool On { get; set; }
    }

    [ContentProperty(nameof(View))]
    public class ViewCell : Cell
    {
        View view;

        public View View
        {
            get => view;
            set => view = Adopt(value);
        }

        public override IEnumerable<Element> LogicalChildren => View == null ? base.LogicalChildren : base.LogicalChildren.Append(View);
    }

    public class DataTemplate(Func<object> create)
    {
        public object CreateContent() => create();
    }

    public class SelectedItemChangedEventArgs : EventArgs { }
    public class ItemTappedEventArgs : EventArgs { }

    public class ListView : View
    {
        IEnumerable itemsSource;
        object selectedItem;
        List<Cell> cells;

        public IEnumerable ItemsSource
        {
            get => itemsSource;
            set
            {
                if (itemsSource is INotifyCollectionChanged old) old.CollectionChanged -= ItemsChanged;
                itemsSource = value;
                if (value is INotifyCollectionChanged items) items.CollectionChanged += ItemsChanged;
                cells = null;
            }
        }

        public DataTemplate ItemTemplate { get; set; }
        public DataTemplate GroupHeaderTemplate { get; set; }
        public Binding GroupDisplayBinding { get; set; }
        public bool IsGroupingEnabled { get; set; }
        public bool HasUnevenRows { get; set; }
        public ListViewCachingStrategy CachingStrategy { get; set; }
        public event EventHandler<SelectedItemChangedEventArgs> ItemSelected;
        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        public object SelectedItem
        {
            get => selectedItem;
            set
            {
                if (Equals(selectedItem, value)) return;
                selectedItem = value;
                // These event arguments carry nothing in this stub, so handlers must read
                // SelectedItem from the list itself. The library's arguments include the selected
                // item.
                ItemSelected?.Invoke(this, new SelectedItemChangedEventArgs());
            }
        }

        // The rows as the list shows them: with grouping, each group's header cell, then its items' cells.
        public IReadOnlyList<Cell> Cells => cells ??= Rows().ToList();
        public override IEnumerable<Element> LogicalChildren => cells ?? [];

        void ItemsChanged(object sender, NotifyCollectionChangedEventArgs e) => cells = null;

        IEnumerable<Cell> Rows()
        {
            foreach (var item in itemsSource ?? Array.Empty<object>())
            {
                if (!IsGroupingEnabled)
                {
                    yield return MakeCell(ItemTemplate, item);
                    continue;
                }
                var header = MakeCell(GroupHeaderTemplate, item);
                if (GroupHeaderTemplate == null && GroupDisplayBinding != null)
                    header.SetBinding(typeof(TextCell).GetProperty(nameof(TextCell.Text)), GroupDisplayBinding);
                yield return header;
                foreach (var child in (IEnumerable)item) yield return MakeCell(ItemTemplate, child);
            }
        }

        Cell MakeCell(DataTemplate template, object item)
        {
            var cell = (Cell)template?.CreateContent() ?? new TextCell { Text = item?.ToString() };
            cell.BindingContext = item;
            return Adopt(cell);
        }

        public void NotifyRowTapped(Cell cell)
        {
            SelectedItem = cell.BindingContext;
            ItemTapped?.Invoke(this, new ItemTappedEventArgs());
        }
    }

    public class TableSection(string title = null) : List<Cell>
    {
        public string Title { get; } = title;
    }

    public class TableRoot : List<TableSection>
    {
        /// <summary>
        /// This stub ignores the title. The library's TableRoot stores it as its Title.
        /// </summary>
        public TableRoot(string title) { }
    }

    public class TableView : View
    {
        public TableRoot Root { get; set; }
        public TableIntent Intent { get; set; }
    }

    public interface INavigation
    {
        Task PushAsync(Page page);
        Task<Page> PopAsync();
        void RemovePage(Page page);
    }

    // A page's Navigation acts on the NavigationPage that holds the page when it is used, so it can be
    // taken in the page's constructor, before the page is pushed.
    sealed class PageNavigation(Page page) : INavigation
    {
        NavigationPage Host => page as NavigationPage ?? page.Parent as NavigationPage ?? (NavigationPage)Application.Current.MainPage;
        public Task PushAsync(Page pushed) => Host.PushAsync(pushed);
        public Task<Page> PopAsync() => Host.PopAsync();
        public void RemovePage(Page removed) => Host.RemovePage(removed);
    }

    public class Page : VisualElement
    {
        public Page()
        {
            ToolbarItems = ChildList<ToolbarItem>();
            Navigation = new PageNavigation(this);
        }

        public string Title { get; set; }
        public IList<ToolbarItem> ToolbarItems { get; }
        public INavigation Navigation { get; }
        public override IEnumerable<Element> LogicalChildren => ToolbarItems;
        protected virtual void OnAppearing() { }
        protected virtual void OnDisappearing() { }
        public virtual void SendAppearing() => OnAppearing();
        public virtual void SendDisappearing() => OnDisappearing();
    }

    [ContentProperty(nameof(Content))]
    public class ContentPage : Page
    {
        View content;

        public View Content
        {
            get => content;
            set => content = Adopt(value);
        }

        public override IEnumerable<Element> LogicalChildren => Content == null ? base.LogicalChildren : base.LogicalChildren.Append(Content);
    }

    public class NavigationPage : Page
    {
        readonly List<Page> stack = new();

        public NavigationPage(Page root) => stack.Add(Adopt(root));

        public Page CurrentPage => stack[^1];

        public Task PushAsync(Page page)
        {
            CurrentPage.SendDisappearing();
            stack.Add(Adopt(page));
            page.SendAppearing();
            return Task.CompletedTask;
        }

        /// <summary>
        /// At the root page this stub returns that page without removing it. The library's PopAsync
        /// gives null when only the root is left.
        /// </summary>
        public Task<Page> PopAsync()
        {
            var page = CurrentPage;
            if (stack.Count > 1) RemovePage(page);
            return Task.FromResult(page);
        }

        /// <summary>
        /// This stub ignores a page that is not on the stack. Removing the only page empties the
        /// stack, and the following CurrentPage read then fails. The library throws
        /// ArgumentException for a page it does not hold, and InvalidOperationException for
        /// removing the root page while it is shown.
        /// </summary>
        public void RemovePage(Page page)
        {
            var shown = page == CurrentPage;
            stack.Remove(page);
            if (!shown) return;
            page.SendDisappearing();
            CurrentPage.SendAppearing();
        }

        public override void SendAppearing() => CurrentPage.SendAppearing();
        public override void SendDisappearing() => CurrentPage.SendDisappearing();
    }

    public class Application : Element
    {
        public Application() => Current = this;
        public static Application Current { get; private set; }
        public Page MainPage { get; set; }
        // What the phone does when it launches the app: shows its main page.
        public void Start() => MainPage.SendAppearing();
    }
}

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions { Skip = 1, Compile = 2 }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        public XamlCompilationAttribute(XamlCompilationOptions compilationOptions) { }
    }
}
