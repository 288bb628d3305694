// Stand-in for the Silverlight runtime: the application model, the few elements the client uses,
// the XAML loader behind LoadComponent, the dispatcher and the page's script bridge.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        public Application()
        {
            Current = this;
            Deployment.Current = new Deployment();
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public FrameworkElement RootVisual { get; set; }

        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        internal void OnStartup() => Startup?.Invoke(this, new StartupEventArgs());

        internal void OnExit() => Exit?.Invoke(this, EventArgs.Empty);

        /// <summary>Gives an exception that escaped an event handler to the application; true when it was handled.</summary>
        internal bool OnUnhandledException(Exception exception)
        {
            var args = new ApplicationUnhandledExceptionEventArgs { ExceptionObject = exception };
            UnhandledException?.Invoke(this, args);
            return args.Handled;
        }

        /// <summary>Builds the component from its XAML, embedded in the component's assembly under the file name.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString;
            // The XAML is read from a manifest resource named after the part of the path that
            // follows "component/", unlike Silverlight, which reads it from the assembly's
            // compiled resources.
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path.Substring(path.IndexOf("component/") + 10)))
            {
                Xaml.Fill(component, XElement.Load(stream), component);
            }
        }
    }

    public class SilverlightHost
    {
        public Uri Source { get; set; }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Deployment
    {
        public static Deployment Current { get; internal set; }

        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }

    public class FrameworkElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        public string Name { get; set; }

        public object FindName(string name) => Names.TryGetValue(name, out var element) ? element : null;

        /// <summary>Called once the element is in the shown tree.</summary>
        protected internal virtual void OnLoaded()
        {
        }

        /// <summary>Called with each line the user types.</summary>
        protected internal virtual void OnInput(string line)
        {
        }

        internal virtual IEnumerable<FrameworkElement> Tree() => new[] { this };
    }

    /// <summary>The XAML subset the client's pages use: elements, x:Name, properties, property elements and events.</summary>
    static class Xaml
    {
        const string X = "http://schemas.microsoft.com/winfx/2006/xaml";

        internal static void Fill(object target, XElement element, object root)
        {
            var type = target.GetType();
            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                var name = attribute.Name.LocalName;
                if (attribute.Name.NamespaceName == X)
                {
                    if (name == "Name" && target is FrameworkElement named && root is FrameworkElement scope)
                    {
                        named.Name = attribute.Value;
                        scope.Names[attribute.Value] = target;
                    }
                }
                else if (type.GetEvent(name) is var e && e != null)
                {
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, root, attribute.Value));
                }
                else
                {
                    var property = type.GetProperty(name);
                    // A property that the type lacks gives a NullReferenceException here, whereas
                    // Silverlight's parser reports a XamlParseException.
                    property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
            }
            foreach (var child in element.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                {
                    Put(target, type.GetProperty("Children") ?? type.GetProperty("Content"), Create(child, root));
                    continue;
                }
                foreach (var value in child.Elements())
                {
                    Put(target, type.GetProperty(child.Name.LocalName.Substring(dot + 1)), Create(value, root));
                }
            }
        }

        static void Put(object target, Reflection.PropertyInfo property, object value)
        {
            if (property.GetValue(target) is IList list)
            {
                list.Add(value);
            }
            else
            {
                property.SetValue(target, value);
            }
        }

        static object Create(XElement element, object root)
        {
            var ns = element.Name.NamespaceName;
            var names = ns.StartsWith("clr-namespace:")
                ? new[] { ns.Substring(14).Split(';')[0] }
                : new[] { "System.Windows.Controls", "System.Windows" };
            var type = names.SelectMany(n => AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(n + "." + element.Name.LocalName)))
                .First(t => t != null);
            var instance = Activator.CreateInstance(type);
            Fill(instance, element, root);
            return instance;
        }
    }
}

namespace System.Windows.Controls
{
    public class UserControl : FrameworkElement
    {
        public FrameworkElement Content { get; set; }

        internal override IEnumerable<FrameworkElement> Tree() => base.Tree().Concat(Content?.Tree() ?? Enumerable.Empty<FrameworkElement>());
    }

    public class Grid : FrameworkElement
    {
        public List<FrameworkElement> Children { get; } = new List<FrameworkElement>();

        internal override IEnumerable<FrameworkElement> Tree() => base.Tree().Concat(Children.SelectMany(c => c.Tree()));
    }
}

namespace System.Windows.Threading
{
    /// <summary>The UI thread's queue: whoever plays the plug-in runs it, one action at a time.</summary>
    public class Dispatcher
    {
        readonly Queue<Action> queue = new Queue<Action>();

        /// <summary>
        /// Nothing runs until the launcher calls Run, and no DispatcherOperation is returned,
        /// unlike Silverlight's BeginInvoke.
        /// </summary>
        public void BeginInvoke(Action action) => queue.Enqueue(action);

        /// <summary>Runs the queue until it is empty; an exception that escapes an action goes to the application.</summary>
        internal void Run()
        {
            while (queue.Count > 0)
            {
                try
                {
                    queue.Dequeue()();
                }
                catch (Exception exception) when (Application.Current.OnUnhandledException(exception))
                {
                }
            }
        }
    }
}

namespace System.Windows.Browser
{
    public static class HtmlPage
    {
        public static HtmlWindow Window { get; } = new HtmlWindow();
    }

    public class HtmlWindow
    {
        /// <summary>Writes the script to standard error, where a page would show its script error.</summary>
        public object Eval(string code)
        {
            // The script is only written to standard error and null is returned, unlike
            // Silverlight, which runs it in the page and returns its result.
            Console.Error.WriteLine(code);
            return null;
        }
    }
}
