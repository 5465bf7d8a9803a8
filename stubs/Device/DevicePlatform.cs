// Stand-in for what Android and MAUI's platform layer give the app on a phone: the main thread's
// dispatcher and timers, named font sizes, preferences and secure storage kept in files, the
// browser and the native handlers. It renders nothing; DeviceHost prints the screen as text.
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Handlers;

namespace evdeVo;

/// <summary>The main thread's queue; counts the app's running async void handlers.</summary>
public class DeviceLoop : SynchronizationContext
{
    readonly BlockingCollection<Action> _queue = new();
    public Thread Thread { get; } = Thread.CurrentThread;
    public int Operations;
    public int Timers;

    public override void Post(SendOrPostCallback callback, object? state) => _queue.Add(() => callback(state));
    public override void Send(SendOrPostCallback callback, object? state) => callback(state);
    public override void OperationStarted() => Interlocked.Increment(ref Operations);
    public override void OperationCompleted() => Interlocked.Decrement(ref Operations);
    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs one queued item; false when none came within the timeout.</summary>
    public bool RunOne(TimeSpan timeout)
    {
        if (!_queue.TryTake(out var action, timeout))
            return false;
        action();
        return true;
    }
}

public class DeviceDispatcher(DeviceLoop loop) : IDispatcher, IDispatcherProvider
{
    public bool IsDispatchRequired => Thread.CurrentThread != loop.Thread;
    public bool Dispatch(Action action) { loop.Post(_ => action(), null); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        var timer = new DeviceTimer(loop) { Interval = delay };
        timer.Tick += (sender, e) => action();
        timer.Start();
        return true;
    }
    public IDispatcherTimer CreateTimer() => new DeviceTimer(loop);
    public IDispatcher? GetForCurrentThread() => this;
}

public class DeviceTimer(DeviceLoop loop) : IDispatcherTimer
{
    Timer? _timer;
    public TimeSpan Interval { get; set; }
    public bool IsRepeating { get; set; }
    public bool IsRunning => _timer != null;
    public event EventHandler? Tick;

    public void Start()
    {
        if (_timer != null)
            return;
        Interlocked.Increment(ref loop.Timers);
        _timer = new Timer(_ => loop.Post(_ => OnTick(), null), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        if (_timer == null)
            return;
        _timer.Dispose();
        _timer = null;
        Interlocked.Decrement(ref loop.Timers);
    }

    void OnTick()
    {
        if (_timer == null)
            return;
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}

public class DeviceFontSizes : IFontNamedSizeService
{
    public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
    {
        NamedSize.Micro => 10,
        NamedSize.Small => 12,
        NamedSize.Large => 22,
        _ => 16,
    };
}

/// <summary>Preferences in a JSON file, so that they survive a restart as on the phone.</summary>
public class DevicePreferences(string path) : IPreferences
{
    readonly Dictionary<string, string> _values = File.Exists(path)
        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new()
        : new();

    public bool ContainsKey(string key, string? sharedName = null) => _values.ContainsKey(key);
    public void Remove(string key, string? sharedName = null) { _values.Remove(key); Save(); }
    public void Clear(string? sharedName = null) { _values.Clear(); Save(); }

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        _values[key] = Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture) ?? "";
        Save();
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        _values.TryGetValue(key, out var value)
            ? (T)Convert.ChangeType(value, typeof(T), System.Globalization.CultureInfo.InvariantCulture)
            : defaultValue;

    void Save()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path))!);
        File.WriteAllText(path, JsonSerializer.Serialize(_values));
    }
}

/// <summary>Secure storage, kept in a file apart from the preferences. The phone encrypts it with its
/// keystore; this stand-in does not.</summary>
public class DeviceSecureStorage(string path) : ISecureStorage
{
    readonly DevicePreferences _values = new(path);

    public Task<string?> GetAsync(string key) => Task.FromResult(_values.Get<string?>(key, null));
    public Task SetAsync(string key, string value) { _values.Set(key, value); return Task.CompletedTask; }
    public bool Remove(string key) { bool had = _values.ContainsKey(key); _values.Remove(key); return had; }
    public void RemoveAll() => _values.Clear();
}

/// <summary>The system browser: prints the address it is asked to open.</summary>
public class DeviceBrowser(Action<string> print) : IBrowser
{
    public Task<bool> OpenAsync(Uri uri, BrowserLaunchOptions options)
    {
        print("browser: " + uri);
        return Task.FromResult(true);
    }
}

public class DeviceWindowHandler() : ElementHandler<IElement, object>(new PropertyMapper<IElement, DeviceWindowHandler>())
{
    protected override object CreatePlatformElement() => new();
}

public class DevicePageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, DevicePageHandler>())
{
    protected override object CreatePlatformView() => new();
}

/// <summary>The app's services plus the alert that the window's platform shows.</summary>
public class DeviceServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> alert) : IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => services.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceType == typeof(Func<Page, AlertArguments, Task<bool>>) && Equals(serviceKey, "Microsoft.Maui.Controls.DisplayAlert")
            ? alert
            : (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException("No service " + serviceType);
}
