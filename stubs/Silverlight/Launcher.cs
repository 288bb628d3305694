// Stand-in for the Silverlight browser plug-in: loads the XAP from its URL, starts its application with
// the site as its host, shows the root visual, then hands each line of standard input to the shown tree
// as the user's input.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;

namespace System.Windows
{
    public static class Launcher
    {
        static readonly Dictionary<string, Assembly> parts = new Dictionary<string, Assembly>();

        static Launcher()
        {
            AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => parts.TryGetValue(new AssemblyName(e.Name).Name, out var part) ? part : null;
        }

        static void Main(string[] args)
        {
            var application = Start(new Uri(args[0]));
            for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
            {
                Input(line);
            }
            application.OnExit();
        }

        public static Application Start(Uri xap)
        {
            XElement manifest;
            using (var archive = new ZipArchive(new MemoryStream(new WebClient().DownloadData(xap))))
            {
                manifest = XElement.Load(archive.GetEntry("AppManifest.xaml").Open());
                foreach (var part in manifest.Descendants(manifest.Name.Namespace + "AssemblyPart"))
                {
                    var bytes = new MemoryStream();
                    archive.GetEntry(part.Attribute("Source").Value).Open().CopyTo(bytes);
                    var assembly = Load(bytes.ToArray());
                    parts[assembly.GetName().Name] = assembly;
                }
            }
            var application = (Application)parts[manifest.Attribute("EntryPointAssembly").Value]
                .CreateInstance(manifest.Attribute("EntryPointType").Value);
            application.Host.Source = xap;
            Run(() =>
            {
                application.OnStartup();
                foreach (var element in application.RootVisual.Tree())
                {
                    element.OnLoaded();
                }
            });
            return application;
        }

        public static void Input(string line) => Run(() =>
        {
            foreach (var element in Application.Current.RootVisual.Tree())
            {
                element.OnInput(line);
            }
        });

        /// <summary>A part the host already holds, such as a runtime assembly, is taken from the host.</summary>
        static Assembly Load(byte[] image)
        {
            try
            {
                return Assembly.Load(Assembly.ReflectionOnlyLoad(image).FullName);
            }
            catch (FileNotFoundException)
            {
                return Assembly.Load(image);
            }
        }

        static void Run(Action action)
        {
            Deployment.Current.Dispatcher.BeginInvoke(action);
            Deployment.Current.Dispatcher.Run();
        }
    }
}
