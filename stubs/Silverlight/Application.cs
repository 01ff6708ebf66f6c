// Stand-in for the Silverlight plug-in: the application model, the XAML loader and the host.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows;

public class StartupEventArgs : EventArgs
{
}

public class RoutedEventArgs : EventArgs
{
}

public class ApplicationUnhandledExceptionEventArgs : EventArgs
{
    public Exception ExceptionObject { get; internal set; }

    public bool Handled { get; set; }
}

public class UIElement
{
}

public class FrameworkElement : UIElement
{
    internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

    public object FindName(string name) => this.Names.GetValueOrDefault(name);
}

public class Deployment
{
    public static Deployment Current { get; } = new Deployment();

    public Dispatcher Dispatcher { get; } = new Dispatcher();
}

public class Application
{
    public Application() => Current = this;

    public event EventHandler<StartupEventArgs> Startup;

    public event EventHandler Exit;

    public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

    public static Application Current { get; private set; }

    public SilverlightHost Host { get; internal set; }

    public UIElement RootVisual { get; set; }

    public static void LoadComponent(object component, Uri resourceLocator)
    {
        // "/Assembly;component/File.xaml": a resource of that assembly.
        string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
        Build(component, XElement.Load(Assembly.Load(parts[0]).GetManifestResourceStream(parts[1])), component as FrameworkElement);
    }

    // x:Name registers an element, an event attribute hooks the component's method, and other attributes set
    // text where they name a property. Property elements are skipped.
    private static void Build(object element, XElement xaml, FrameworkElement component)
    {
        foreach (XAttribute attribute in xaml.Attributes())
        {
            EventInfo handler = element.GetType().GetEvent(attribute.Name.LocalName);
            if (attribute.Name.LocalName == "Name")
            {
                component.Names[attribute.Value] = element;
            }
            else if (handler != null)
            {
                handler.AddEventHandler(element, Delegate.CreateDelegate(handler.EventHandlerType, component, attribute.Value));
            }
            else
            {
                // An attribute that names no property is skipped, where Silverlight's XAML parser
                // throws. Values are set as raw strings, without the type conversion Silverlight
                // applies, so only string properties can take them.
                element.GetType().GetProperty(attribute.Name.LocalName)?.SetValue(element, attribute.Value);
            }
        }
        foreach (XElement child in xaml.Elements().Where(e => !e.Name.LocalName.Contains('.')))
        {
            Build(Activator.CreateInstance(typeof(UserControl).Assembly.GetType("System.Windows.Controls." + child.Name.LocalName)), child, component);
        }
    }

    internal void OnStartup() => this.Startup?.Invoke(this, new StartupEventArgs());

    internal void OnExit() => this.Exit?.Invoke(this, EventArgs.Empty);

    internal bool OnUnhandledException(Exception exception)
    {
        var e = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
        this.UnhandledException?.Invoke(this, e);
        return e.Handled;
    }
}

// Runs the application on a UI thread, takes typed lines for mouse and keyboard, and prints the page.
public class SilverlightHost : SynchronizationContext
{
    public Uri Source { get; private set; }

    public static void Run<T>(Uri source) where T : Application, new()
    {
        var host = new SilverlightHost { Source = source };
        Dispatcher dispatcher = Deployment.Current.Dispatcher;
        SetSynchronizationContext(host);
        var application = new T { Host = host };
        bool running = true;
        dispatcher.BeginInvoke(application.OnStartup);
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                string typed = line;
                dispatcher.BeginInvoke(() => Type((FrameworkElement)application.RootVisual, typed));
            }
            dispatcher.BeginInvoke(() =>
            {
                application.OnExit();
                running = false;
            });
        }) { IsBackground = true }.Start();
        while (running)
        {
            try
            {
                dispatcher.Queue.Take()();
            }
            catch (Exception exception)
            {
                if (!application.OnUnhandledException(exception))
                {
                    throw;
                }
            }
            if (dispatcher.Queue.Count == 0)
            {
                Print((FrameworkElement)application.RootVisual);
            }
        }
    }

    public override void Post(SendOrPostCallback callback, object state) => Deployment.Current.Dispatcher.BeginInvoke(() => callback(state));

    // "NAME" clicks a Button; "NAME TEXT" types into a TextBox or picks the ComboBox item shown as TEXT.
    private static void Type(FrameworkElement root, string line)
    {
        string[] words = line.Split(' ', 2);
        object element = root.FindName(words[0]);
        string text = words.Length > 1 ? words[1] : null;
        if (element is Button button && text == null)
        {
            button.OnClick();
        }
        else if (element is TextBox box && text != null)
        {
            box.Text = text;
        }
        else if (element is ComboBox combo && combo.ItemsSource.Cast<object>().FirstOrDefault(i => combo.Show(i) == text) is object item)
        {
            combo.SelectedItem = item;
        }
        else
        {
            Console.WriteLine("Cannot apply: " + line);
        }
    }

    // An empty line ends the page.
    private static void Print(FrameworkElement root)
    {
        foreach (var named in root.Names)
        {
            if (named.Value is ComboBox combo)
            {
                Console.WriteLine(named.Key + ":");
                foreach (object item in combo.ItemsSource)
                {
                    Console.WriteLine((item == combo.SelectedItem ? "  > " : "    ") + combo.Show(item));
                }
            }
            else if (named.Value is TextBox || named.Value is TextBlock)
            {
                Console.WriteLine(named.Key + ": " + ((dynamic)named.Value).Text);
            }
        }
        Console.WriteLine();
    }
}
