using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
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
    /// Answers each modal dialog that opens while the action runs, in order: each answer gets the
    /// dialog and closes it
    /// </summary>
    internal static void Answering(Action action, params Action<Form>[] answers)
    {
        int next = 0;
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        timer.Tick += (sender, e) =>
        {
            Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal);
            if (dialog == null || next >= answers.Length)
                return;
            answers[next++](dialog);
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            timer.Stop();
            timer.Dispose();
        }
        Assert.Equal(answers.Length, next);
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

    internal static string NewTempDirectory()
    {
        string path = Path.Combine(Path.GetTempPath(), "calvara-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(path);
        return path;
    }
}
