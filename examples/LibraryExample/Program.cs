/*
 * Takes one XML file path, prints record 0 both by child index and by its "name" child, and passes
 * that name to a modal window. The daily file log is added only just before the window opens and
 * is closed with Trace.Close after the window is disposed.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Xml;
using ClientSupportSystem.Infrastructure.IKR;
using DualConnectorTestXml;

namespace LibraryExample
{
    /// <summary>
    /// Prints the first record of an XML file through Extensions.GetXmlItem, lets the user edit it
    /// in DetailedRequestWindow, then prints and traces what the window gives back.
    /// </summary>
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.WriteLine("usage: mono LibraryExample.exe products.xml");
                return 1;
            }
            var doc = new XmlDocument();
            doc.Load(args[0]);

            // ChildNodes[0] is record 0, the same record the calls below read by index 0. A root
            // with no children ends in an exception here.
            int count = doc.DocumentElement.ChildNodes[0].ChildNodes.Count;
            for (int i = 0; i < count; i++)
            {
                Console.WriteLine("item {0}: {1}", i, Extensions.GetXmlItem(ref doc, 0, i));
            }
            string name = Extensions.GetXmlItem(ref doc, 0, "name");
            Console.WriteLine("name: " + name);

            Trace.Listeners.Add(new FileTracer("LibraryExample_", ".log", true));
            using (var window = new DetailedRequestWindow(name))
            {
                DialogResult result = window.ShowDialog();
                Console.WriteLine("{0}: {1}", result, window.TextBoxTab1Text);
                Trace.WriteLine(string.Format("{0}: {1}", result, window.TextBoxTab1Text));
            }
            // Trace.Close closes every listener, so FileTracer writes its closing line and
            // releases the shared file.
            Trace.Close();
            return 0;
        }
    }
}
