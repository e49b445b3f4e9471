using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZalvaRa.Tests
{
    /// <summary>
    /// Plays the editor's part for a test: a stand-in host with an empty 1920 x 1080 project, the
    /// module loaded from it, and its dock opened through the parent command.
    /// </summary>
    sealed class Host : IDisposable
    {
        public readonly Vegas Vegas = new Vegas(1920, 1080);
        public readonly ZalvaRaModule Module = new ZalvaRaModule();
        public readonly List<CustomCommand> Commands;

        public Host()
        {
            Module.InitializeModule(Vegas);
            Commands = Module.GetCustomCommands().Cast<CustomCommand>().ToList();
        }

        public Project Project { get { return Vegas.Project; } }

        public CustomCommand Command(string name)
        {
            return Commands.Single(command => command.Name == name);
        }

        /// <summary>Opens the dock as the user would and returns it.</summary>
        public DockableControl OpenDock()
        {
            Command("LanroTec Multitrack Tool").RaiseInvoked();
            return Dock;
        }

        public DockableControl Dock
        {
            get { return Application.OpenForms.Cast<Form>().SelectMany(form => form.Controls.OfType<DockableControl>()).LastOrDefault(); }
        }

        /// <summary>Clicks the tab button with that text and returns the tab's panel shown.</summary>
        public Control Tab(string text)
        {
            Click(Find<Button>(Dock, button => button.Text == text && button.Parent is Panel && !(button.Parent is TableLayoutPanel)));
            return Field<Panel[]>(Module, "panelGroup").Single(panel => panel.Visible);
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
        }

        public static T Find<T>(Control root, Func<T, bool> match) where T : Control
        {
            foreach (Control child in root.Controls)
            {
                if (child is T found && match(found))
                    return found;
                T deeper = Find(child, match);
                if (deeper != null)
                    return deeper;
            }
            return null;
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Clicks a control through its OnClick: the themed controls turn Selectable off, and
        /// PerformClick does nothing on them under Mono.
        /// </summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Runs action while answering each modal window it opens: a message box is read and
        /// closed with OK (or the answer given), any other dialog is handed to handle. Returns
        /// the texts of the message boxes in order.
        /// </summary>
        public static List<string> Answering(Action action, DialogResult answer = DialogResult.OK, Action<Form> handle = null)
        {
            List<string> texts = new List<string>();
            HashSet<Form> before = new HashSet<Form>(Application.OpenForms.Cast<Form>());
            Timer timer = new Timer { Interval = 50 };
            timer.Tick += (sender, args) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(form => !before.Contains(form) && form.Visible).ToList())
                {
                    if (form.GetType().Name == "MessageBoxForm")
                    {
                        texts.Add(MessageText(form));
                        form.DialogResult = answer;
                        form.Close();
                    }
                    else if (handle != null && form.Modal)
                    {
                        before.Add(form);
                        handle(form);
                    }
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return texts;
        }

        static string MessageText(Form box)
        {
            FieldInfo field = box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .FirstOrDefault(candidate => candidate.FieldType == typeof(string) && candidate.Name.Contains("text"));
            return field == null ? box.Text : (string)field.GetValue(box);
        }
    }
}
