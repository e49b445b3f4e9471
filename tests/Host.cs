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

        /// <summary>Shows the tab with that button text and returns its form.</summary>
        public T TabForm<T>(string tab) where T : Control
        {
            return Find<T>(Tab(tab), form => true);
        }

        /// <summary>
        /// Builds tracks through the Track Creator tab as a user would: types the dividers and
        /// border, ticks Grid when no pattern is named, else picks the pattern (and corner), and
        /// clicks Create Tracks. Returns the group the run made.
        /// </summary>
        public TrackGroup CreateTracks(int columns, int rows, int border, string pattern = null, string corner = "Rectangle")
        {
            FormTrackCreator form = TabForm<FormTrackCreator>("Track Creator");
            Field<TextBox>(form, "xTextBox").Text = columns.ToString();
            Field<TextBox>(form, "yTextBox").Text = rows.ToString();
            Field<TextBox>(form, "borderTextBox").Text = border.ToString();
            Field<CheckBox>(form, "gridCheckBox").Checked = pattern == null;
            Field<ComboBox>(form, "patternComboBox").SelectedItem = pattern ?? "Grid";
            Field<ComboBox>(form, "cornerComboBox").SelectedItem = corner;
            Click(Field<Button>(form, "bCreateTracks"));
            return Project.TrackGroups[Project.TrackGroups.Count - 1];
        }

        /// <summary>The tile tracks of a group, in project order.</summary>
        public static List<VideoTrack> Tiles(TrackGroup group)
        {
            return group.OfType<VideoTrack>().Where(track => track.CompositeNestingLevel == 1).ToList();
        }

        /// <summary>
        /// Adds a source track at the end of the project holding one event of a new media for
        /// each (start, length) pair in milliseconds, and returns the track.
        /// </summary>
        public VideoTrack AddSourceTrack(string mediaName, params double[] startsAndLengths)
        {
            VideoTrack track = new VideoTrack(Project, Project.Tracks.Count, mediaName);
            Project.Tracks.Add(track);
            Media media = new Media(mediaName + ".mp4");
            for (int i = 0; i < startsAndLengths.Length; i += 2)
                track.AddVideoEvent(Timecode.FromMilliseconds(startsAndLengths[i]), Timecode.FromMilliseconds(startsAndLengths[i + 1]))
                    .AddTake(media.GetVideoStreamByIndex(0));
            return track;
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
                        // a dialog shown again (the same instance) is handed on again
                        before.Add(form);
                        form.VisibleChanged += delegate { before.Remove(form); };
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
