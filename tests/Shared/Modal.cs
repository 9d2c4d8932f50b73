using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Answers, in order, the modal windows (file dialogs, message boxes) that a click opens, from the
/// modal window's own message loop, the way a user would, and keeps the text of each message box.
/// A modal window still open 15 seconds after it was found, answered or not, is closed, and Check
/// then fails its test instead of letting it wait for ever.
/// </summary>
public static class Modal
{
    static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
    static readonly HashSet<Form> Answered = new HashSet<Form>();
    static readonly HashSet<Form> Closed = new HashSet<Form>();
    static readonly Dictionary<Form, DateTime> Waiting = new Dictionary<Form, DateTime>();
    static readonly List<string> Unanswered = new List<string>();
    static readonly System.Threading.Timer Watch = new System.Threading.Timer(_ => Tick(), null, 100, 100);

    public static readonly List<string> Messages = new List<string>();

    public static void Answer(Action<Form> answer)
    {
        lock (Answers) Answers.Enqueue(answer);
    }

    static void Tick()
    {
        lock (Answers)
            try
            {
                var open = Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.IsHandleCreated).ToList();
                var dialog = open.LastOrDefault(f => !Answered.Contains(f));
                if (dialog != null && Answers.Count > 0)
                {
                    dialog.BeginInvoke(Answers.Peek(), dialog);
                    Answered.Add(dialog);
                    Answers.Dequeue();
                    return;
                }
                // The newest modal window, answered or not, that is still open after 15 seconds is closed.
                dialog = open.LastOrDefault(f => !Closed.Contains(f));
                if (dialog == null) return;
                if (!Waiting.ContainsKey(dialog)) Waiting[dialog] = DateTime.Now;
                else if (DateTime.Now - Waiting[dialog] > TimeSpan.FromSeconds(15))
                {
                    dialog.BeginInvoke(new Action(() =>
                    {
                        lock (Answers) Unanswered.Add(string.Join(" | ", new[] { dialog.GetType().Name, dialog.Text, Text(dialog) }.Concat(Controls(dialog).Select(c => c.Text))));
                        dialog.Close();
                    }));
                    Closed.Add(dialog);
                }
            }
            catch (Exception) { } // the open windows changed while they were read; the next tick tries again
    }

    /// <summary>Fails if a modal window went unanswered or an answer was left over, and starts afresh.</summary>
    public static void Check()
    {
        lock (Answers)
        {
            var problems = Unanswered.Select(u => "unanswered: " + u).Concat(Answers.Select(a => "left over: an answer")).ToList();
            Unanswered.Clear();
            Answers.Clear();
            if (problems.Count > 0) throw new InvalidOperationException(string.Join(Environment.NewLine, problems));
        }
    }

    public static IEnumerable<Control> Controls(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

    /// <summary>Presses a message box's button after keeping its text.</summary>
    public static void Press(string button) => Answer(dialog =>
    {
        Messages.Add(Text(dialog));
        Press(dialog, button);
    });

    static string Text(Form dialog) =>
        dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string;

    static void Press(Form dialog, string button) =>
        Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();

    /// <summary>
    /// Types the path into a file dialog's name box and presses its Open or Save button. Mono's file
    /// dialog starts in the last folder it showed, or in the desktop folder when that one is gone, and
    /// refuses every name while its folder is missing, so the desktop folder is made first.
    /// </summary>
    public static void ChooseFile(string path, string button) => Answer(dialog =>
    {
        System.IO.Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory, Environment.SpecialFolderOption.DoNotVerify));
        Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
        Press(dialog, button);
    });
}
