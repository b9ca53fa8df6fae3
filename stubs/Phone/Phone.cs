// Stand-in for the phone: it starts the app as the platform would, shows the current page as text and
// takes a person's taps, typing and toggles from the console, one command a line.
using Scoreboard;
using Xamarin.Forms;

/// <summary>
/// Unlike a finger on a real screen, a command picks the first element whose shown text contains
/// the given words. It also reaches toolbar items and context actions directly, without any long
/// press.
/// </summary>
public class Phone
{
    public App App { get; private set; }
    NavigationPage Host => (NavigationPage)App.MainPage;
    public Page CurrentPage => Host.CurrentPage;

    public static void Main()
    {
        var phone = new Phone();
        phone.Start();
        Console.WriteLine(phone.Screen());
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            if (!phone.Do(line)) Console.WriteLine("Not found: " + line);
            Console.WriteLine(phone.Screen());
        }
    }

    public void Start() => Device.Run(() =>
    {
        App = new App();
        App.Start();
    });

    public string Screen() => string.Join(Environment.NewLine, Look().Lines);

    // Carries out one command: tap TEXT, type N TEXT, toggle TEXT, menu TEXT ACTION or back.
    // Returns false when the command or what it names is not found.
    public bool Do(string command)
    {
        var parts = command.Trim().Split(' ', 2);
        var arg = parts.Length > 1 ? parts[1] : "";
        var view = Look();
        Action action = null;
        switch (parts[0])
        {
            case "tap":
                action = view.Taps.FirstOrDefault(t => t.Name.Contains(arg)).Act;
                break;
            case "type":
                var typed = arg.Split(' ', 2);
                if (int.TryParse(typed[0], out var n) && n > 0 && n <= view.Entries.Count && typed.Length > 1)
                    action = () =>
                    {
                        view.Entries[n - 1].Focus();
                        view.Entries[n - 1].Text += typed[1];
                    };
                break;
            case "toggle":
                var cell = view.Switches.FirstOrDefault(s => s.Text.Contains(arg));
                if (cell != null) action = () => cell.On = !cell.On;
                break;
            case "menu":
                var space = arg.LastIndexOf(' ');
                var item = space < 0 ? null : view.Menus.FirstOrDefault(m => m.Name.Contains(arg[..space])).Cell;
                var menuItem = item?.ContextActions.FirstOrDefault(m => m.Text == arg[(space + 1)..]);
                if (menuItem != null) action = menuItem.Activate;
                break;
            case "back":
                // This pops the navigation page directly, so the page's OnBackButtonPressed is
                // never asked. The Android back key would ask it and let the page cancel.
                action = () => Host.PopAsync();
                break;
        }
        if (action == null) return false;
        Device.Run(action);
        return true;
    }

    View Look()
    {
        View view = null;
        Device.Run(() => view = new View(CurrentPage));
        return view;
    }

    // What the current page shows, top to bottom, and what on it can be tapped, typed into or toggled.
    sealed class View
    {
        public readonly List<string> Lines = new();
        public readonly List<(string Name, Action Act)> Taps = new();
        public readonly List<Entry> Entries = new();
        public readonly List<SwitchCell> Switches = new();
        public readonly List<(string Name, Cell Cell)> Menus = new();

        public View(Page page)
        {
            Lines.Add($"== {page.Title} ==");
            if (page.ToolbarItems.Count > 0)
                Lines.Add("toolbar: " + string.Join(" ", page.ToolbarItems.Select(t => $"[{Tap(t.Text, t.Activate)}]")));
            Show(page, Lines);
            Lines.Add("");
        }

        string Tap(string text, Action act)
        {
            var same = Taps.Count(t => t.Name == text || t.Name.StartsWith(text + " #"));
            var name = same == 0 ? text : $"{text} #{same + 1}";
            Taps.Add((name, act));
            return name;
        }

        void Show(Element element, List<string> lines)
        {
            if (element is VisualElement { IsVisible: false }) return;
            switch (element)
            {
                case Label label:
                    lines.Add(label.Text);
                    break;
                case Entry entry:
                    Entries.Add(entry);
                    lines.Add($"{Entries.Count}: {entry.Placeholder}: {entry.Text}");
                    break;
                case Button button:
                    lines.Add($"[{Tap(button.Text, button.SendClicked)}]");
                    break;
                case TableView table:
                    foreach (var section in table.Root)
                    {
                        lines.Add($"-- {section.Title} --");
                        foreach (var cell in section) ShowCell(cell, lines);
                    }
                    break;
                case ListView list:
                    foreach (var cell in list.Cells) ShowCell(cell, lines);
                    break;
                case StackLayout { Orientation: StackOrientation.Horizontal } row:
                    var parts = new List<string>();
                    foreach (var child in row.Children) Show(child, parts);
                    lines.Add(string.Join("  ", parts));
                    break;
                default:
                    foreach (var child in element.LogicalChildren.Where(c => c is not ToolbarItem)) Show(child, lines);
                    break;
            }
        }

        void ShowCell(Cell cell, List<string> lines)
        {
            switch (cell)
            {
                case SwitchCell switchCell:
                    Switches.Add(switchCell);
                    lines.Add($"{switchCell.Text}: {(switchCell.On ? "on" : "off")}");
                    break;
                case TextCell textCell:
                    lines.Add($"[{Tap(textCell.Text, textCell.OnTapped)}] {textCell.Detail}");
                    break;
                case ViewCell viewCell:
                    var parts = new List<string>();
                    Show(viewCell.View, parts);
                    var line = string.Join("  ", parts.Where(p => !string.IsNullOrEmpty(p)));
                    if (viewCell.ContextActions.Count > 0)
                    {
                        Menus.Add((line, cell));
                        line += $"  ({string.Join(", ", viewCell.ContextActions.Select(m => m.Text))})";
                    }
                    lines.Add($"[{Tap(line, cell.OnTapped)}]");
                    break;
            }
        }
    }
}
