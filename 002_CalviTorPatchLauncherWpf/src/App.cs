using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;

namespace CalviTor.Patch.Launcher.Wpf
{
public partial class App : Application
{
    /// <summary>
    /// Prefix used for on-disk crash log files. Files are named
    /// "&lt;prefix&gt;&lt;timestamp&gt;.log" and contain the exception type,
    /// message, stack trace and inner exceptions so "it crashed on launch"
    /// reports from new users can actually be diagnosed.
    /// </summary>
    private const string CrashLogPrefix = "patcher-crash-";

    /// <summary>
    /// Prefix used for the environment snapshot log files. Written ONCE at
    /// startup so there is a paper trail of the exact runtime environment
    /// (OS build, runtime, TEMP/USERPROFILE paths, render tier) even if the
    /// patcher closes without ever throwing an actual .NET exception.
    /// </summary>
    private const string EnvLogPrefix = "patcher-env-";

    protected override void OnStartup(StartupEventArgs e)
    {
        // Ensure WPF elements inherit the correct language (required for .NET Core 3.0+ on non-English systems)
        FrameworkElement.LanguageProperty.OverrideMetadata(
            typeof(FrameworkElement),
            new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage("en-US")));

        // Global crash handlers so every entry point (MainWindow, App.OnStartup,
        // background Tasks, WPF dispatcher) is covered. Writing a log file lets
        // users attach a precise failure reason when reporting bugs.
        AppDomain.CurrentDomain.UnhandledException += (s, args) =>
        {
            // Note: UnhandledException may be fired from any thread, including
            // the .NET finalizer thread. We do NOT try to marshal a UI popup
            // from here - the process is likely dying - but we DO log to disk.
            WriteCrashLog("AppDomain.UnhandledException", args.ExceptionObject as Exception);
        };

        // This handler covers exceptions thrown on the UI thread; the AppDomain handler above
        // covers other threads.
        DispatcherUnhandledException += (s, args) =>
        {
            WriteCrashLog("Dispatcher.UnhandledException", args.Exception);
            // The exception is left unhandled so the runtime's default crash
            // handling still runs after it has been logged.
        };

        // This event only fires after a faulted Task has been garbage collected without its
        // exception being observed, so this entry may appear well after the failure itself.
        System.Threading.Tasks.TaskScheduler.UnobservedTaskException += (s, args) =>
        {
            WriteCrashLog("TaskScheduler.UnobservedTaskException", args.Exception);
        };

        // Write a snapshot of the environment the patcher is about to boot
        // into. This gives "it crashed on launch" investigations a record of
        // the context even when no .NET exception is thrown.
        WriteEnvironmentLog();

        // The handlers and the environment log are set up before base.OnStartup, so they are
        // already in place when the StartupUri window is created.
        base.OnStartup(e);
    }


    /// <summary>
    /// Builds a human-readable crash log (exception type, message, stack trace,
    /// inner exceptions) and tries to write it to a .log in the first writable
    /// location of the fallback chain:
    ///   1. The current working directory
    ///   2. %TEMP%
    ///   3. %USERPROFILE%
    ///   4. %APPDATA%
    ///   5. C:\
    /// </summary>
    private static void WriteCrashLog(string source, Exception ex)
    {
        var sb = new StringBuilder();
        sb.AppendLine("========================================");
        sb.AppendLine("ElriTix Patcher crash log");
        sb.AppendLine($"Timestamp (UTC): {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff}");
        sb.AppendLine($"Source: {source}");
        sb.AppendLine($"CWD: {SafeGet(() => Directory.GetCurrentDirectory())}");
        sb.AppendLine($"OS: {SafeGet(() => Environment.OSVersion.ToString())}");
        sb.AppendLine($"Runtime: {SafeGet(() => RuntimeInformation.FrameworkDescription)}");
        sb.AppendLine($"Process architecture: {SafeGet(() => RuntimeInformation.ProcessArchitecture.ToString())}");
        sb.AppendLine("----------------------------------------");

        // Writing the header before the exception keeps the environment details in the report even
        // if formatting the exception fails halfway.
        AppendException(sb, ex, depth: 0);

        sb.AppendLine("========================================");

        TryWriteToFallbackLocations(sb.ToString(), CrashLogPrefix);
    }

    /// <summary>
    /// Writes an environment snapshot at startup so there's a breadcrumb even
    /// if the patcher closes without throwing a .NET exception.
    /// </summary>
    private static void WriteEnvironmentLog()
    {
        // The WPF and environment queries below run before the first window exists, so any failure
        // among them is swallowed here instead of ending startup.
        try
        {
            var sb = new StringBuilder();
            sb.AppendLine("========================================");
            sb.AppendLine("ElriTix Patcher environment snapshot");
            sb.AppendLine($"Timestamp (UTC): {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss.fff}");
            sb.AppendLine($"CWD: {SafeGet(() => Directory.GetCurrentDirectory())}");
            sb.AppendLine($"OS: {SafeGet(() => Environment.OSVersion.ToString())}");
            sb.AppendLine($"Runtime: {SafeGet(() => RuntimeInformation.FrameworkDescription)}");
            sb.AppendLine($"Process architecture: {SafeGet(() => RuntimeInformation.ProcessArchitecture.ToString())}");
            sb.AppendLine($"TEMP: {SafeGet(() => Path.GetTempPath())}");
            sb.AppendLine($"USERPROFILE: {SafeGet(() => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile))}");
            sb.AppendLine($"APPDATA: {SafeGet(() => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData))}");
            // RenderCapability.Tier keeps the tier in its high word, so shifting right by 16 gives
            // the small tier number; a raw value of 0x00020000 is logged as 2.
            sb.AppendLine($"WPF RenderTier: {SafeGet(() => (RenderCapability.Tier >> 16).ToString())}");
            sb.AppendLine("========================================");
            TryWriteToFallbackLocations(sb.ToString(), EnvLogPrefix);
        }
        catch
        {
            // NEVER let the environment logger crash the app on startup.
        }
    }

    /// <summary>
    /// Recursively appends exception details to the builder, walking the
    /// InnerException chain.
    /// </summary>
    private static void AppendException(StringBuilder sb, Exception? ex, int depth)
    {
        if (ex == null)
        {
            // The AppDomain handler passes null when the thrown object is not an Exception, so the
            // report still gets written.
            sb.AppendLine("(no exception object)");
            return;
        }

        var indent = new string(' ', depth * 2);
        sb.AppendLine($"{indent}[{ex.GetType().FullName}]");
        sb.AppendLine($"{indent}Message: {ex.Message}");

        // Extended info for exception types that provide it (e.g. XAML parse line and position)
        var exType = ex.GetType();
        // The properties are looked up by name through reflection, so only exception types that
        // declare them contribute lines, and there is no compile-time dependency on those types.
        foreach (var propName in new[] { "LineNumber", "LinePosition", "BaseUri", "KeyContext", "NameContext", "UidContext", "HResult" })
        {
            var prop = exType.GetProperty(propName);
            if (prop != null)
            {
                var val = SafeGet(() => prop.GetValue(ex)?.ToString());
                // Properties that are present but empty or null are left out to keep the report
                // short.
                if (!string.IsNullOrEmpty(val))
                {
                    sb.AppendLine($"{indent}{propName}: {val}");
                }
            }
        }

        sb.AppendLine($"{indent}StackTrace:");
        // Stack traces can contain CRLF line breaks; splitting on '\n' and trimming '\r' gives
        // each frame its own indented line.
        foreach (var line in (ex.StackTrace ?? "(no stack trace)").Split('\n'))
        {
            sb.AppendLine($"{indent}  {line.TrimEnd('\r')}");
        }

        if (ex.InnerException != null)
        {
            sb.AppendLine($"{indent}---- InnerException ----");
            // Each level of inner exception is indented two more spaces, so depth 2 is prefixed by
            // four spaces.
            AppendException(sb, ex.InnerException, depth + 1);
        }
    }

    /// <summary>
    /// Safe-get helper. Several CLR properties can throw on unusual platforms,
    /// and we don't want the crash-log writer to crash-on-crash or lose the
    /// original exception.
    /// </summary>
    private static string SafeGet(Func<string?> getter)
    {
        try
        {
            // A null result becomes "(null)" so the log line still shows that the value was read
            // and came back empty.
            return getter() ?? "(null)";
        }
        catch (Exception ex)
        {
            return $"(error: {ex.Message})";
        }
    }

    /// <summary>
    /// This overload takes getters that return non-string values, such as the reflected property
    /// values, and formats them with ToString inside the same try block, so a throwing ToString is
    /// caught as well.
    /// </summary>
    private static string SafeGet(Func<object?> getter)
    {
        try
        {
            return getter()?.ToString() ?? "(null)";
        }
        catch (Exception ex)
        {
            return $"(error: {ex.Message})";
        }
    }

    /// <summary>
    /// Attempts to write the given content to a timestamped file in the first
    /// writable location in the fallback chain. Silently ignores IO errors
    /// so a bad crash log never takes down the launcher.
    /// </summary>
    private static void TryWriteToFallbackLocations(string content, string prefix = CrashLogPrefix)
    {
        // The name is built once, before the loop, so every fallback folder is tried with the same
        // file name; the millisecond part keeps two reports in the same second apart.
        var fileName = $"{prefix}{DateTime.UtcNow:yyyyMMdd-HHmmss-fff}.log";
        var fallbackDirs = new[]
        {
            SafeGet(() => Directory.GetCurrentDirectory()),
            SafeGet(() => Path.GetTempPath()),
            SafeGet(() => Environment.GetFolderPath(Environment.SpecialFolder.UserProfile)),
            SafeGet(() => Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)),
            "C:\\"
        };

        foreach (var dir in fallbackDirs)
        {
            // SafeGet reports failures as "(error: ...)" and nulls as "(null)", so an entry
            // starting with "(" is a failed lookup rather than a directory and is skipped.
            if (string.IsNullOrEmpty(dir) || dir.StartsWith("("))
            {
                continue;
            }

            try
            {
                var path = Path.Combine(dir, fileName);
                File.WriteAllText(path, content);
                // Stop at the first successful write so each report lands in exactly one folder.
                break;
            }
            catch
            {
                // Try the next fallback location.
            }
        }
    }
}
}
