/*
 * Shows a piece of text in an editable multiline box on a single tab and hands the edited text
 * back to the caller. The constructor fills the box, and the Load handler then replaces the
 * designer's tab caption and window title. Save copies the box text into a field and closes the
 * window; Cancel clears that field and closes it. After the window closes, the caller reads the
 * result through TextBoxTab1Text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DualConnectorTestXml
{
    /// <summary>
    /// окно ввода/просмотра содержимого заправшиваемых продуктов
    /// иключительно с целью приятного глазу форматированного вывда продуктов
    /// </summary>
    public class DetailedRequestWindow : Form
    {
        /// <summary>
        /// Stays null until Save or Cancel is clicked, so closing the window any other way leaves
        /// TextBoxTab1Text null.
        /// </summary>
        private string txtBoxTab1Content;
        private System.ComponentModel.IContainer components = null;
        private TabPage tabPage1;
        private TextBox textBoxTab1;
        private TabControl tabControl1;
        private Button buttonCancel;
        private Button buttonSave;
        /// <summary>
        /// /конструктор
        /// </summary>
        /// <param name="TextBoxText">текст</param>
        public DetailedRequestWindow(string TextBoxText)
        {
            InitializeComponent();
            // This must follow InitializeComponent, because the text box only exists after that
            // call.
            textBoxTab1.Text = TextBoxText;
            // The handler runs when the form first loads and overrides the captions set in
            // InitializeComponent.
            Load += new EventHandler(DetailedRequestWindow_Load);
        }

        /// <summary>
        /// событие инициализации окна
        /// </summary>
        /// <param name="sender">обьект</param>
        /// <param name="e">собтие</param>
        private void DetailedRequestWindow_Load(object sender, EventArgs e)
        {
            tabControl1.TabPages[0].Text = "Продукты";
            Text = "Request";
        }
        /// <summary>
        /// \событие закрытия окна нажатием кнопки Cancel
        /// </summary>
        /// <param name="sender">обьект</param>
        /// <param name="e">собтие</param>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // The caller sees an empty string after Cancel, which is different from the null left
            // when the window is closed another way.
            txtBoxTab1Content = string.Empty;
            Close();
        }
        /// <summary>
        /// событие закрытия окна нажатием кнопки Save
        /// </summary>
        /// <param name="sender">обьект</param>
        /// <param name="e">собтие</param>
        private void buttonSave_Click(object sender, EventArgs e)
        {
            // The text is copied to the field before closing, so the getter can still return it
            // after the controls are gone.
            txtBoxTab1Content = textBoxTab1.Text;
            Close();
            DialogResult = DialogResult.Yes;
        }
        /// <summary>
        /// геттер
        /// </summary>
        public string TextBoxTab1Text { get { return txtBoxTab1Content; } }

        /// <summary>
        /// выгрузка окна
        /// </summary>
        /// <param name="disposing">выгрузка компонентов</param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary>
        /// инициализация компонентов окна
        /// </summary>
        private void InitializeComponent()
        {
            tabPage1 = new TabPage();
            textBoxTab1 = new TextBox();
            tabControl1 = new TabControl();
            buttonCancel = new Button();
            buttonSave = new Button();
            tabPage1.SuspendLayout();
            tabControl1.SuspendLayout();
            SuspendLayout();
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(textBoxTab1);
            tabPage1.Location = new System.Drawing.Point(4, 22);
            tabPage1.Name = "tabPage1";
            tabPage1.Padding = new Padding(3);
            tabPage1.Size = new System.Drawing.Size(589, 307);
            tabPage1.TabIndex = 0;
            tabPage1.Text = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // textBoxTab1
            // 
            textBoxTab1.Location = new System.Drawing.Point(8, 6);
            textBoxTab1.Multiline = true;
            textBoxTab1.Name = "textBoxTab1";
            textBoxTab1.Size = new System.Drawing.Size(573, 295);
            textBoxTab1.TabIndex = 0;
            // 
            // tabControl1
            // 
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Dock = DockStyle.Top;
            tabControl1.Location = new System.Drawing.Point(0, 0);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            tabControl1.Size = new System.Drawing.Size(597, 333);
            tabControl1.TabIndex = 0;
            // 
            // buttonCancel
            // 
            buttonCancel.Location = new System.Drawing.Point(518, 339);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new System.Drawing.Size(75, 23);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Отмена";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += new EventHandler(buttonCancel_Click);
            // 
            // buttonSave
            // 
            buttonSave.Location = new System.Drawing.Point(437, 339);
            buttonSave.Name = "buttonSave";
            buttonSave.Size = new System.Drawing.Size(75, 23);
            buttonSave.TabIndex = 2;
            buttonSave.Text = "Записать";
            buttonSave.UseVisualStyleBackColor = true;
            buttonSave.Click += new EventHandler(buttonSave_Click);
            // 
            // DetailedRequestWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(597, 373);
            Controls.Add(buttonSave);
            Controls.Add(buttonCancel);
            Controls.Add(tabControl1);
            Name = "DetailedRequestWindow";
            Text = "DetailedRequestWindow";
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tabControl1.ResumeLayout(false);
            ResumeLayout(false);

        }
    }
}
