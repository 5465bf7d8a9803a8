// Stand-in for the Android device: boots the app from MauiProgram as MainApplication does, delivers
// the user's taps and text, and prints the screen as text after each command.
using System.Diagnostics;
using System.Reflection;
using System.Text;
using evdeVo.Services;
using Microsoft.Maui.Controls.Internals;

namespace evdeVo;

public class DeviceHost
{
    readonly DeviceLoop _loop = new();
    readonly StringBuilder _output = new();
    MauiContext? _context;
    Shell? _shell;
    AlertArguments? _openAlert;

    /// <summary>Boots the app; returns the first screen.</summary>
    public string Start()
    {
        SynchronizationContext.SetSynchronizationContext(_loop);
        DispatcherProvider.SetCurrent(new DeviceDispatcher(_loop));
        DependencyService.Register<IFontNamedSizeService, DeviceFontSizes>();
        string preferences = Environment.GetEnvironmentVariable("EVDEVO_PREFERENCES")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "evdeVo", "preferences.json");
        SetDefault(typeof(Preferences), new DevicePreferences(preferences));
        SetDefault(typeof(SecureStorage), new DeviceSecureStorage(Path.ChangeExtension(preferences, ".secure.json")));
        SetDefault(typeof(Browser), new DeviceBrowser(Print));
        Global.APIActual = Environment.GetEnvironmentVariable("EVDEVO_APIACTUAL") ?? Global.APIActual;
        Global.WEBGarteNor = Environment.GetEnvironmentVariable("EVDEVO_WEBGARTENOR") ?? Global.WEBGarteNor;

        var mauiApp = MauiProgram.CreateMauiApp();
        var app = mauiApp.Services.GetRequiredService<IApplication>();
        _context = new MauiContext(new DeviceServices(mauiApp.Services, ShowAlert));
        var window = (Window)app.CreateWindow(new ActivationState(_context));
        var handler = new DeviceWindowHandler();
        handler.SetMauiContext(_context);
        window.Handler = handler;
        ((IWindow)window).Created();
        ((IWindow)window).Activated();
        _shell = Shell.Current;
        Attach(_shell);
        Settle();
        return TakeOutput();
    }

    /// <summary>Runs one command line; returns what was printed and the screen after it.</summary>
    public string Run(string line)
    {
        SynchronizationContext.SetSynchronizationContext(_loop);
        // On a phone the main thread runs queued work all the time; here the queue is pumped only
        // inside Run, Settle and wait, so timer ticks that fell due between two commands are run
        // first, before the new command is read.
        while (RunSafely(TimeSpan.Zero)) { }
        string[] words = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string command = words.Length > 0 ? words[0] : "";
        string argument = words.Length > 1 ? words[1].Trim() : "";
        switch (command)
        {
            case "tap" when argument == "":
                TapArea();
                break;
            case "tap":
                if (Visible(CurrentPage).OfType<Button>().FirstOrDefault(b => b.Text == argument || NameOf(b) == argument) is Button button)
                    button.SendClicked();
                else
                    Menu(argument);
                break;
            case "type":
                string[] parts = argument.Split(' ', 2);
                if (Visible(CurrentPage).OfType<Entry>().FirstOrDefault(e => NameOf(e) == parts[0]) is Entry entry)
                    entry.Text = parts.Length > 1 ? parts[1] : "";
                else
                    Print("no entry " + parts[0]);
                break;
            case "menu":
                Menu(argument);
                break;
            case "yes":
            case "no":
                Answer(command == "yes");
                break;
            case "wait":
                var until = Stopwatch.StartNew();
                double seconds = double.TryParse(argument, System.Globalization.CultureInfo.InvariantCulture, out var s) ? s : 1;
                while (until.Elapsed.TotalSeconds < seconds)
                    RunSafely(TimeSpan.FromMilliseconds(20));
                break;
            default:
                Print("commands: tap [TEXT], type NAME TEXT, menu TITLE, yes, no, wait SECONDS, quit");
                break;
        }
        Settle();
        return TakeOutput();
    }

    Page CurrentPage => ((IShellContentController)_shell!.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();

    /// <summary>What the platform does when it draws Shell's current page: make it and give it a native view.</summary>
    void ShowCurrentPage() => Attach(CurrentPage);

    void Attach(Page page)
    {
        if (page.Handler == null)
        {
            var handler = new DevicePageHandler();
            handler.SetMauiContext(_context!);
            page.Handler = handler;
        }
    }

    void TapArea()
    {
        var gesture = Visible(CurrentPage).OfType<View>()
            .SelectMany(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Select(g => (v, g))).FirstOrDefault();
        if (gesture.g == null)
        {
            Print("nothing to tap");
            return;
        }
        typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic)!
            .Invoke(gesture.g, [gesture.v, null]);
    }

    void Menu(string title)
    {
        var controller = (IShellController)_shell!;
        var item = controller.GenerateFlyoutGrouping().SelectMany(group => group)
            .FirstOrDefault(e => (e as BaseShellItem)?.Title == title || (e as MenuItem)?.Text == title);
        if (item == null || Shell.GetFlyoutBehavior(CurrentPage) == FlyoutBehavior.Disabled)
            Print("no button or menu item " + title);
        else
            controller.OnFlyoutItemSelected(item);
    }

    /// <summary>
    /// An alert with no accept button completes with false at once, so the app goes on with no tap;
    /// on a phone the DisplayAlert task completes only when the user dismisses the alert. An alert
    /// with an accept button stays open until yes or no.
    /// </summary>
    Task<bool> ShowAlert(Page page, AlertArguments alert)
    {
        Print($"alert: {alert.Title} | {alert.Message} [{(alert.Accept != null ? alert.Accept + " / " : "")}{alert.Cancel}]");
        if (alert.Accept == null)
            alert.SetResult(false);
        else
            _openAlert = alert;
        return alert.Result.Task;
    }

    void Answer(bool accept)
    {
        if (_openAlert == null)
        {
            Print("no alert open");
            return;
        }
        var alert = _openAlert;
        _openAlert = null;
        alert.SetResult(accept);
    }

    /// <summary>Runs the app's work until it is idle, an alert waits, or nothing came for two seconds
    /// (a countdown such as LoaderPage's is left running).</summary>
    void Settle()
    {
        var quiet = Stopwatch.StartNew();
        while (true)
        {
            ShowCurrentPage();
            if (RunSafely(TimeSpan.FromMilliseconds(20)))
                quiet.Restart();
            else if (_openAlert != null
                || (_loop.Operations == 0 && _loop.Timers == 0 && quiet.ElapsedMilliseconds > 50)
                || quiet.ElapsedMilliseconds > 2000)
                return;
        }
    }

    /// <summary>An exception that the app leaves unhandled is printed, as a crash report would be.</summary>
    bool RunSafely(TimeSpan timeout)
    {
        try
        {
            return _loop.RunOne(timeout);
        }
        catch (Exception e)
        {
            Print("error: " + e.GetBaseException().Message);
            return true;
        }
    }

    string TakeOutput()
    {
        var page = CurrentPage;
        Print("== " + _shell!.CurrentItem.CurrentItem.CurrentItem.Route);
        foreach (var element in Visible(page))
        {
            switch (element)
            {
                case Label label:
                    Print("label: " + label.Text);
                    break;
                case Entry entry:
                    Print($"entry {NameOf(entry)}: " + (string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.IsPassword ? new string('*', entry.Text.Length) : entry.Text));
                    break;
                case Button button:
                    Print("button: " + button.Text);
                    break;
                case WebView webView:
                    Print("web: " + (webView.Source as UrlWebViewSource)?.Url);
                    break;
                case CarouselView carousel:
                    foreach (var item in carousel.ItemsSource ?? Array.Empty<object>())
                    {
                        var view = (View)carousel.ItemTemplate.CreateContent();
                        view.BindingContext = item;
                        Print("item: " + string.Join(" | ", view.GetVisualTreeDescendants().OfType<Label>().Select(l => l.Text)));
                    }
                    break;
            }
        }
        if (_openAlert != null)
            Print($"open alert: {_openAlert.Title} | {_openAlert.Message} [{_openAlert.Accept} / {_openAlert.Cancel}]");
        string text = _output.ToString();
        _output.Clear();
        return text;
    }

    void Print(string line) => _output.AppendLine(line);

    /// <summary>The elements a user sees, in order; hidden layouts hide what they hold.</summary>
    static IEnumerable<Element> Visible(Element element)
    {
        if (element is VisualElement { IsVisible: false })
            yield break;
        yield return element;
        if (element is CarouselView)
            yield break;
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
            foreach (var descendant in Visible(child))
                yield return descendant;
    }

    /// <summary>The x:Name of a control: the page's field that holds it.</summary>
    string? NameOf(Element element) => CurrentPage.GetType()
        .GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
        .FirstOrDefault(f => f.GetValue(CurrentPage) == element)?.Name;

    static void SetDefault(Type type, object implementation) =>
        type.GetMethod("SetDefault", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, [implementation]);
}
