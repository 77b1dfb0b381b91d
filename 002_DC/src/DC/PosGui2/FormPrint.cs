/*
 * Prints the text as one page when the form is shown, then closes the form whether printing
 * succeeded or not. A caller only sets TextPrint and shows the form.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace DC.PosGui2
{
    /// <summary>
    /// Prints TextPrint on the default printer as soon as it is shown, then closes itself.
    /// </summary>
    public class FormPrint : Form
    {
        public string TextPrint { get; set; }

        public FormPrint()
        {
            Text = "Печать";
            ShowInTaskbar = false;
            Shown += FormPrint_Shown;
        }

        private void FormPrint_Shown(object sender, EventArgs e)
        {
            try
            {
                using (PrintDocument document = new PrintDocument())
                {
                    // DrawString wraps the text inside the page margins. HasMorePages is never
                    // set, so only one page prints and any text past its bottom is cut off.
                    document.PrintPage += (o, page) => page.Graphics.DrawString(TextPrint, Font, Brushes.Black, page.MarginBounds);
                    document.Print();
                }
            }
            catch (Exception exp)
            {
                Trace.WriteLine("Ошибка печати: " + exp.Message);
            }
            // This runs after both paths, so a failed print still closes the form.
            Close();
        }
    }
}
