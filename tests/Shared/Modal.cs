using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

/// <summary>
/// Answers the next modal window (a file dialog or a message box) that a click opens, from the
/// modal window's own message loop, the way a user would.
/// </summary>
public static class Modal
{
    public static void Answer(Action<Form> answer)
    {
        var timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
            if (dialog == null) return;
            timer.Dispose();
            answer(dialog);
        };
        timer.Start();
    }

    public static IEnumerable<Control> Controls(Control parent) =>
        parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Controls(c)));

    public static void Press(string button) => Answer(dialog => Press(dialog, button));

    static void Press(Form dialog, string button) =>
        Controls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == button).PerformClick();

    /// <summary>Types the path into a file dialog's name box and presses its Open or Save button.</summary>
    public static void ChooseFile(string path, string button) => Answer(dialog =>
    {
        Controls(dialog).OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
        Press(dialog, button);
    });
}
