using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

/// <summary>
/// Answers, in order, the modal windows (file dialogs, message boxes) that a click opens, from the
/// modal window's own message loop, the way a user would, and keeps the text of each message box.
/// </summary>
public static class Modal
{
    static readonly Queue<Action<Form>> Answers = new Queue<Action<Form>>();
    static readonly HashSet<Form> Answered = new HashSet<Form>();
    static Timer _timer;

    public static readonly List<string> Messages = new List<string>();

    public static void Answer(Action<Form> answer)
    {
        Answers.Enqueue(answer);
        if (_timer != null) return;
        _timer = new Timer { Interval = 100 };
        _timer.Tick += (s, e) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && !Answered.Contains(f));
            if (dialog == null) return;
            Answered.Add(dialog);
            var next = Answers.Dequeue();
            if (Answers.Count == 0) { _timer.Dispose(); _timer = null; }
            dialog.BeginInvoke(next, dialog); // after this tick, so that a modal the answer opens gets its own tick
        };
        _timer.Start();
    }

    public static IEnumerable<Control> Controls(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

    /// <summary>Presses a message box's button after keeping its text.</summary>
    public static void Press(string button) => Answer(dialog =>
    {
        Messages.Add(dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(dialog) as string);
        Press(dialog, button);
    });

    static void Press(Form dialog, string button) =>
        Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();

    /// <summary>Types the path into a file dialog's name box and presses its Open or Save button.</summary>
    public static void ChooseFile(string path, string button) => Answer(dialog =>
    {
        Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
        Press(dialog, button);
    });
}
