/*
 * xUnit tests for three DualConnectorTestXml types: the detailed request window with its buttons,
 * the daily file tracer, and the ExchangeParam bundle of one exchange.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DualConnector;
using DualConnectorTestXml;
using Xunit;

namespace ClientApps.Tests
{
    public class DetailedRequestWindowTests
    {
        private static string Run(string buttonName, out DialogResult result)
        {
            using (var window = new DetailedRequestWindow("Молоко"))
            {
                // The Shown handler fills the text box and clicks the button, so ShowDialog
                // returns with no user input.
                window.Shown += (sender, e) =>
                {
                    window.Controls.Find("textBoxTab1", true)[0].Text = "Молоко;Хлеб";
                    ((Button)window.Controls.Find(buttonName, true)[0]).PerformClick();
                };
                result = window.ShowDialog();
                // This check runs after the dialog closes but before disposal, so the controls can
                // still be read.
                Assert.Equal("Продукты", ((TabControl)window.Controls.Find("tabControl1", true)[0]).TabPages[0].Text);
                return window.TextBoxTab1Text;
            }
        }

        [Fact]
        public void SaveGivesTheEditedText()
        {
            Assert.Equal("Молоко;Хлеб", Run("buttonSave", out DialogResult result));
            Assert.Equal(DialogResult.Yes, result);
        }

        [Fact]
        public void CancelGivesEmptyText()
        {
            Assert.Equal("", Run("buttonCancel", out DialogResult result));
            // Cancel clears the text, and its result is anything but Yes.
            Assert.NotEqual(DialogResult.Yes, result);
        }
    }

    public class DualConnectorFileTracerTests
    {
        [Fact]
        public void WritesTimeStampedLinesToTheDailyFileInCp1251()
        {
            // A fresh GUID-named folder keeps this run's log file apart from other runs.
            string prefix = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "trace");
            var tracer = new DualConnectorTestXml.FileTracer(prefix, ".txt", true);
            tracer.WriteLine("Запрос");
            tracer.Close();

            // The file name is the prefix, then today's date as yyyyMMdd, then the extension.
            string file = prefix + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            string[] lines = File.ReadAllLines(file, Encoding.GetEncoding(1251));
            // Line format: two digits, a non-space token, the time with milliseconds, the message,
            // a tab, then "ID" and the writing thread's id.
            Assert.Matches(@"^\d\d \S+ \d\d:\d\d:\d\d\.\d{3} Запрос\tID" + Thread.CurrentThread.ManagedThreadId + "$", lines[0]);
            // Close adds a final line that holds "Log closed...".
            Assert.Contains("Log closed...", lines[1]);
        }
    }

    public class ExchangeParamTests
    {
        [Fact]
        public void BundlesOperationLinkAndFreshPackets()
        {
            DateTime before = DateTime.Now;
            var exchange = new ExchangeParam((SAOperation)1);

            Assert.Equal((SAOperation)1, exchange.Operation);
            Assert.NotNull(exchange.PulsarLink);
            Assert.IsType<SAPacket>(exchange.Request);
            // Request and Response are separate new packets, so filling one leaves the other
            // untouched.
            Assert.NotSame(exchange.Request, exchange.Response);
            Assert.InRange(exchange.DateTimeStart, before, DateTime.Now);
        }
    }
}
