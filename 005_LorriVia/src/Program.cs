using System;
using System.Windows.Forms;
using LorriVia.Helpers;

namespace LorriVia
{
    internal static class Program
    {
        /// <summary>
        /// The argument is the build of NORVOTIA that is running now. Without a newer build on the
        /// server (or without an answer, or a download) nothing happens.
        /// </summary>
        [STAThread]
        private static void Main(params string[] args)
        {
            int build;
            if (args == null || args.Length == 0 || !int.TryParse(args[0], out build))
                return;

            if (!Static.HasAdminRight())
            {
                Message("განახლებისთვის საჭიროა ადმინისტრატორის უფლებები", MessageFormType.OK);
                return;
            }

            if (Static.PrepeareUpdate(build) == null)
                return;

            if (Message("ხელმისაწვდომია NORVOTIA-ს ახალი ვერსია. დავაყენოთ?", MessageFormType.YesNo) != DialogResult.Yes)
                return;

            if (!Static.ExecuteUpdate())
            {
                Message("განახლება ვერ მოხერხდა", MessageFormType.OK);
                return;
            }

            Static.ResumeApplication();
            Static.ClearUpdate();
        }

        private static DialogResult Message(string text, MessageFormType type)
        {
            return MessageBox.Show(text, "NORVOTIA", type == MessageFormType.YesNo ? MessageBoxButtons.YesNo : MessageBoxButtons.OK,
                type == MessageFormType.YesNo ? MessageBoxIcon.Question : MessageBoxIcon.Information);
        }
    }
}
