using System;
using System.Windows.Forms;

public sealed partial class ChoiceDialog : Form
{
    public enum DialogChoice
    {
        Retry = 1,
        Yes = 2,
        Ignore = 3,
        No = 4,
        Cancel = 5,
        // The first two buttons answer for every remaining question.
        YesToAll = Retry,
        NoToAll = Ignore,
    }

    private ChoiceDialog(Form owner, string text)
    {
        InitializeComponent();
        Owner = owner;
        questionLabel.Text = text;
        // Closing without a button, such as Escape through CancelButton, leaves Cancel as the
        // answer.
        Result = DialogChoice.Cancel;

        CenterToParent();
    }

    public static DialogChoice ShowChoice(Form owner, string text)
    {
        ChoiceDialog dlg = new ChoiceDialog(owner, text);
        dlg.ShowDialog();
        // Result is a plain field, read after the modal loop returns and still there once the
        // dialog is disposed.
        dlg.Dispose();
        return dlg.Result;
    }

    private void choiceButton_Click(object sender, EventArgs e)
    {
        // Each button carries its own answer in Choice, so one handler serves all five.
        Result = ((ChoiceButton)sender).Choice;
        this.Close();
    }

    private sealed class ChoiceButton : Button
    {
        private DialogChoice dialogResult;

        public DialogChoice Choice
        {
            get { return dialogResult; }
            set { dialogResult = value; }
        }
    }
}
