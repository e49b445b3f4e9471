// Stand-in for the video editor's scripting API (ScriptPortal.Vegas): the host object, its
// transport, dock windows, custom commands and undo blocks. The editor itself is a host program
// that is not rebuilt here; this holds one project in memory and shows docks in plain windows.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace ScriptPortal.Vegas
{
    public class Vegas
    {
        readonly Dictionary<string, Form> dockWindows = new Dictionary<string, Form>();

        /// <summary>Makes the host with an empty project of the given frame size.</summary>
        public Vegas(int width, int height)
        {
            Project = new Project(width, height);
            Project.ActiveProject = Project;
            Transport = new Transport();
            Generators = new PlugInNode("Generators", "", false);
            Generators.Add(new PlugInNode("VEGAS Solid Color", "{stand-in:solid-color}", false));
            VideoFX = new PlugInNode("Video FX", "", false);
            VideoFX.Add(new PlugInNode("VEGAS Soft Contrast", "{stand-in:soft-contrast}", false));
            VideoFX.Add(new PlugInNode("Masking", "{Svfx:com.vegascreativesoftware:bzmasking}", true));
        }

        public Project Project { get; }

        public Transport Transport { get; }

        public PlugInNode Generators { get; }

        public PlugInNode VideoFX { get; }

        /// <summary>There is no timeline to redraw.</summary>
        public void UpdateUI()
        {
        }

        /// <summary>
        /// Shows the dock in a window of its own, DefaultFloatingSize large but never smaller
        /// than the dock's MinimumSize.
        /// </summary>
        public void LoadDockView(DockableControl dock)
        {
            Form window = new Form
            {
                Text = dock.DisplayTitle,
                ClientSize = new Size(Math.Max(dock.DefaultFloatingSize.Width, dock.MinimumSize.Width),
                    Math.Max(dock.DefaultFloatingSize.Height, dock.MinimumSize.Height)),
            };
            dock.Dock = DockStyle.Fill;
            window.Controls.Add(dock);
            string name = dock.DisplayTitle;
            dockWindows[name] = window;
            window.FormClosed += (sender, args) => dockWindows.Remove(name);
            window.Show();
        }

        /// <summary>Brings the open dock of that name to the front; false when none is open.</summary>
        public bool ActivateDockView(string name)
        {
            if (!dockWindows.TryGetValue(name, out Form window))
                return false;
            window.BringToFront();
            window.Activate();
            return true;
        }

        public bool FindDockView(string name)
        {
            return dockWindows.ContainsKey(name);
        }
    }

    public class Transport
    {
        public Timecode CursorPosition { get; set; } = new Timecode();

        public Timecode LoopRegionStart { get; set; } = new Timecode();

        public Timecode LoopRegionLength { get; set; } = new Timecode();
    }

    public enum DockWindowStyle
    {
        Docked,
        Floating,
        FloatRight
    }

    public class DockableControl : UserControl
    {
        public DockableControl(string displayTitle)
        {
            DisplayTitle = displayTitle;
        }

        public string DisplayTitle { get; }

        public bool PersistDockWindowState { get; set; }

        public DockWindowStyle DefaultDockWindowStyle { get; set; }

        public Size DefaultFloatingSize { get; set; }

        public CustomCommand AutoLoadCommand { get; set; }
    }

    public enum CommandCategory
    {
        Explorer,
        Global
    }

    public class CustomCommand
    {
        readonly List<CustomCommand> children = new List<CustomCommand>();

        public CustomCommand(CommandCategory category, string name)
        {
            Category = category;
            Name = name;
        }

        public event EventHandler MenuPopup;

        public event EventHandler Invoked;

        public CommandCategory Category { get; }

        public string Name { get; }

        public string DisplayName { get; set; }

        public bool Checked { get; set; }

        public bool CanAddToMenu { get; set; } = true;

        public bool CanAddToToolbar { get; set; } = true;

        public bool CanAddToKeybindings { get; set; } = true;

        public IList<CustomCommand> Children { get { return children.AsReadOnly(); } }

        public void AddChild(CustomCommand child)
        {
            children.Add(child);
        }

        /// <summary>Called by the host when the menu holding this command opens.</summary>
        public void RaiseMenuPopup()
        {
            MenuPopup?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Called by the host when the user picks this command.</summary>
        public void RaiseInvoked()
        {
            Invoked?.Invoke(this, EventArgs.Empty);
        }
    }

    public interface ICustomCommandModule
    {
        void InitializeModule(Vegas vegas);

        ICollection GetCustomCommands();
    }

    /// <summary>Marks a group of changes for the editor's undo list; nothing more here.</summary>
    public class UndoBlock : IDisposable
    {
        public UndoBlock(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public void Dispose()
        {
        }
    }
}
