// Does MicroStation's part for the add-in, in the stand-in: opens a design file, creates the
// add-in, runs keyins through its keyin table and keeps WPF running while a window is open.
// Usage: Host <design file> "<keyin>" ...
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml.Linq;
using Bentley.MstnPlatformNET;

internal static class Program
{
    [STAThread]
    private static int Main(string[] args)
    {
        if (Session.Instance.NewDesignFile(args[0]) != Bentley.DgnPlatformNET.StatusInt.Success)
        {
            Console.Error.WriteLine("Cannot open " + args[0]);
            return 1;
        }

        // The add-in assembly is found by name alone; its add-in class is the single type deriving
        // from AddIn, and Single throws when there is none or more than one.
        Assembly assembly = Assembly.Load("RalraLin");
        Type addInType = assembly.GetTypes().Single(x => x.IsSubclassOf(typeof(AddIn)));
        const BindingFlags instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        // The add-in constructor is private and takes a module descriptor, so NonPublic binding is
        // needed and IntPtr.Zero is passed in place of a descriptor.
        object addIn = Activator.CreateInstance(addInType, instance, null, new object[] { IntPtr.Zero }, null);
        // Run is protected, so it is found with the same flags, and it is called with an empty
        // command line before any keyin runs.
        addInType.GetMethod("Run", instance).Invoke(addIn, new object[] { new string[0] });

        string keyinTree = addInType.GetCustomAttribute<AddInAttribute>().KeyinTree;
        XDocument table = XDocument.Load(assembly.GetManifestResourceStream(keyinTree));
        // The Application is created before the keyins so that any window they open belongs to it;
        // OnLastWindowClose ends Run once the last window closes.
        Application application = new Application() { ShutdownMode = ShutdownMode.OnLastWindowClose };
        foreach (string keyin in args.Skip(1))
        {
            // Table entries are matched on their Text attribute, ignoring case; an unknown keyin
            // exits with 1 after the keyins before it have already run.
            XElement entry = table.Root.Elements("Keyin").FirstOrDefault(x => string.Equals((string)x.Attribute("Text"), keyin, StringComparison.OrdinalIgnoreCase));
            if (entry == null)
            {
                Console.Error.WriteLine("Unknown keyin: " + keyin);
                return 1;
            }
            string function = (string)entry.Attribute("Function");
            int dot = function.LastIndexOf('.');
            // The Function attribute splits at its last dot, so "A.B.C" gives type "A.B" and
            // static method "C", which is called with an empty string.
            assembly.GetType(function.Substring(0, dot), true).GetMethod(function.Substring(dot + 1)).Invoke(null, new object[] { "" });
        }
        // The message loop runs only while a keyin has left a window open; otherwise the host
        // exits with 0.
        return application.Windows.Count > 0 ? application.Run() : 0;
    }
}
