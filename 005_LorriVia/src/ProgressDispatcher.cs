using System;
using System.Threading;
using System.Windows.Forms;

namespace LorriVia
{
    /// <summary>
    /// The update's progress window. It runs its own UI thread, so it stays responsive while the
    /// caller extracts on its thread; Percent may be set from any thread.
    /// </summary>
    public static class ProgressDispatcher
    {
        private static Form _form;
        private static ProgressBar _bar;
        private static Label _label;
        private static int _percent;

        /// <summary>
        /// Shows the window, kept above other windows when topMost is true, and returns once it is
        /// on screen.
        /// </summary>
        public static void Activate(bool topMost)
        {
            var shown = new ManualResetEvent(false);
            var thread = new Thread(() =>
            {
                _bar = new ProgressBar { Dock = DockStyle.Fill };
                _label = new Label { Dock = DockStyle.Top, Text = "განახლება 0%", TextAlign = System.Drawing.ContentAlignment.MiddleCenter };
                var form = new Form
                {
                    Text = "NORVOTIA",
                    ClientSize = new System.Drawing.Size(360, 56),
                    FormBorderStyle = FormBorderStyle.FixedDialog,
                    ControlBox = false,
                    StartPosition = FormStartPosition.CenterScreen,
                    TopMost = topMost
                };
                form.Controls.Add(_bar);
                form.Controls.Add(_label);
                form.Shown += (s, e) => shown.Set();
                _form = form;
                Application.Run(form);
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            shown.WaitOne();
        }

        public static int Percent
        {
            get { return _percent; }
            set
            {
                _percent = value;
                var form = _form;
                form?.BeginInvoke(new Action(() =>
                {
                    _bar.Value = value;
                    _label.Text = "განახლება " + value + "%";
                }));
            }
        }

        public static void Deactivate()
        {
            var form = _form;
            _form = null;
            form?.Invoke(new Action(form.Close));
        }
    }
}
