// The user in front of this example's Outlook: answers the add-in's windows as they open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace OutlookHost
{
    public class User : IDisposable
    {
        /// <summary>
        /// A Windows Forms timer ticks through the message loop, so it fires on the forms' thread
        /// even while a modal dialog runs its own loop.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 200 };
        private readonly string saveFolder;
        /// <summary>What the user did, in order.</summary>
        public readonly List<string> Answers = new List<string>();

        /// <summary>Saves go to saveFolder; a sensitive mail is not sent (Cancel).</summary>
        public User(string saveFolder)
        {
            this.saveFolder = saveFolder;
            timer.Tick += (sender, e) => Answer();
            timer.Start();
        }

        private void Answer()
        {
            // OpenForms is copied first because clicking a button can close a form while the loop
            // runs.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
            {
                if (form is AttachmentsForm.AttachmentsForm)
                {
                    Answers.Add("picked all attachments to save");
                    ((Button)form.AcceptButton).PerformClick();
                }
                else if (form.Text == "Save As")
                {
                    // Only plain ComboBox instances with text count, and the last of them is taken
                    // as the file name box.
                    ComboBox fileName = form.Controls.OfType<ComboBox>().Last(box => box.GetType() == typeof(ComboBox) && box.Text != "");
                    fileName.Text = Path.Combine(saveFolder, fileName.Text);
                    Answers.Add("saved as " + fileName.Text);
                    form.Controls.OfType<Button>().First(button => button.Text == "Save").PerformClick();
                }
                else if (form is DotNetUI.OutlookContentScanWindow && form.Controls.OfType<Button>().First(button => button.Text == "Send").Enabled)
                {
                    // The window is answered only once its Send button is enabled.
                    Answers.Add("told the mail is sensitive (" + string.Join(", ", form.Controls.OfType<ListBox>().Single().Items.Cast<object>()) + "), cancelled it");
                    form.Controls.OfType<Button>().First(button => button.Text == "Cancel").PerformClick();
                }
            }
        }

        public void Dispose()
        {
            // Disposing the timer stops further answers.
            timer.Dispose();
        }
    }
}
