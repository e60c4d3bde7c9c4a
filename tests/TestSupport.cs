using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CalvaRa.Properties;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Helpers the tests share: message pumping, private members, answering modal dialogs
/// </summary>
internal static class TestSupport
{
    /// <summary>
    /// Pumps messages until the condition holds; fails after the timeout
    /// </summary>
    internal static void PumpUntil(Func<bool> condition, int timeoutMs = 30000)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out waiting");
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Pumps messages for the given time
    /// </summary>
    internal static void Pump(int milliseconds)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (watch.ElapsedMilliseconds < milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(10);
        }
    }

    internal static object Call(object target, string method, params object[] args)
    {
        Type type = target as Type ?? target.GetType();
        MethodInfo info = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .Single(m => m.Name == method && m.GetParameters().Length == args.Length);
        try
        {
            return info.Invoke(target is Type ? null : target, args);
        }
        catch (TargetInvocationException ex)
        {
            throw ex.InnerException;
        }
    }

    internal static T Get<T>(object target, string field)
    {
        Type type = target.GetType();
        while (type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null)
            type = type.BaseType;
        return (T)type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    /// <summary>
    /// Runs the action and answers the modal dialogs that open, in order, pumping after it until
    /// every answer is used; a dialog still open a second after its answer gets the next one, and
    /// a dialog beyond the answers is cancelled and fails the test
    /// </summary>
    internal static void Answering(Action action, params Action<Form>[] answers)
    {
        int next = 0;
        Form last = null;
        DateTime lastTime = DateTime.MinValue;
        List<string> unexpected = new List<string>();
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
            if (dialog == null || (dialog == last && DateTime.Now - lastTime < TimeSpan.FromSeconds(1)))
                return;
            last = dialog;
            lastTime = DateTime.Now;
            if (next < answers.Length)
            {
                answers[next++](dialog);
                return;
            }
            unexpected.Add(dialog.GetType().Name + " " + dialog.Text);
            dialog.DialogResult = DialogResult.Cancel;
        };
        timer.Start();
        try
        {
            action();
            PumpUntil(() => next == answers.Length);
        }
        finally
        {
            timer.Stop();
            timer.Dispose();
        }
        Assert.Empty(unexpected);
    }

    /// <summary>
    /// An answer that closes the dialog with the given result
    /// </summary>
    internal static Action<Form> Reply(DialogResult result)
    {
        return dialog => dialog.DialogResult = result;
    }

    /// <summary>
    /// An answer that clicks the dialog's button held in the given field
    /// </summary>
    internal static Action<Form> Click(string buttonField)
    {
        return dialog => Get<Button>(dialog, buttonField).PerformClick();
    }

    /// <summary>
    /// Clicks a button once the answer is over: Mono runs no timer tick while one is running, so
    /// a dialog opened inside an answer would never be answered
    /// </summary>
    internal static void ClickLater(Form form, string button)
    {
        form.BeginInvoke((MethodInvoker)Get<Button>(form, button).PerformClick);
    }

    /// <summary>
    /// An answer that types the text into the input dialog and clicks its OK
    /// </summary>
    internal static Action<Form> Type(string text)
    {
        return dialog =>
        {
            Get<TextBox>(dialog, "inputTextBox").Text = text;
            ClickLater(dialog, "okButton");
        };
    }

    /// <summary>
    /// The text of a message box (Mono's message box form keeps it in a field); null for any
    /// other window
    /// </summary>
    internal static string MessageText(Form box)
    {
        FieldInfo field = box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
        return field == null ? null : (string)field.GetValue(box);
    }

    /// <summary>
    /// The checkout the tests run from
    /// </summary>
    internal static string RepositoryRoot
    {
        get
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(path, "CalvaRa.slnx")))
                path = Path.GetDirectoryName(path);
            return path;
        }
    }

    /// <summary>
    /// Gives every setting its default; Mono's Settings.Reset saves the loaded values back, so a
    /// setting a test saved would reach the next test and the next run
    /// </summary>
    internal static void ResetSettings()
    {
        foreach (SettingsProperty property in Settings.Default.Properties)
            Settings.Default[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
        Settings.Default.Save();
    }

    internal static string NewTempDirectory()
    {
        string path = Path.Combine(Path.GetTempPath(), "calvara-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
