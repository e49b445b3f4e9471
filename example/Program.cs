/*
 * Stands in for the editor around the module: it initializes the module against a fresh host,
 * turns the module's commands into a Windows Forms menu, runs the window, and prints the project
 * once the window closes. Clicks and menu openings are routed back to the commands through each
 * menu item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;

namespace ZalvaRa.Example
{
    /// <summary>
    /// Does the editor's part and no more: makes the stand-in host with an empty 1920 x 1080
    /// project, loads the module, shows its commands in a menu, and prints the project when the
    /// window closes.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Vegas vegas = new Vegas(1920, 1080);

            ICustomCommandModule module = new ZalvaRaModule();
            module.InitializeModule(vegas);
            // Cast throws if any returned command is not a CustomCommand; ToList reads the
            // module's list once, so later passes see the same commands.
            List<CustomCommand> commands = module.GetCustomCommands().Cast<CustomCommand>().ToList();

            Form window = new Form { Text = "Host", ClientSize = new Size(480, 120) };
            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem extensions = new ToolStripMenuItem("Extensions");
            // A command listed as some command's child is left off the top level so it appears
            // only once, under its parent: with A.Children = {B}, the menu shows A with B in its
            // submenu.
            List<CustomCommand> children = commands.SelectMany(command => command.Children).ToList();
            foreach (CustomCommand command in commands.Where(command => !children.Contains(command)))
            {
                ToolStripMenuItem item = MenuItemFor(command);
                foreach (CustomCommand child in command.Children)
                    item.DropDownItems.Add(MenuItemFor(child));
                extensions.DropDownItems.Add(item);
            }
            // The host asks each command for its state just before its menu shows.
            extensions.DropDownOpening += (sender, args) =>
            {
                // Only the direct items of Extensions are visited here, so only top-level commands
                // get a popup event and have their check mark refreshed.
                foreach (ToolStripMenuItem item in extensions.DropDownItems)
                {
                    // Each item's Tag holds its command, as set in MenuItemFor.
                    CustomCommand command = (CustomCommand)item.Tag;
                    command.RaiseMenuPopup();
                    item.Checked = command.Checked;
                }
            };
            menu.Items.Add(extensions);
            window.MainMenuStrip = menu;
            window.Controls.Add(menu);

            // Run blocks until the window closes, so the printout shows the project as the
            // commands left it.
            Application.Run(window);
            PrintProject(vegas.Project);
        }

        static ToolStripMenuItem MenuItemFor(CustomCommand command)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(command.DisplayName) { Tag = command };
            item.Click += (sender, args) => command.RaiseInvoked();
            return item;
        }

        static void PrintProject(Project project)
        {
            Console.WriteLine("Tracks: " + project.Tracks.Count);
            foreach (Track track in project.Tracks)
            {
                VideoTrack videoTrack = track as VideoTrack;
                TrackMotionKeyframe keyframe = videoTrack.TrackMotion.MotionKeyframes[0];
                Console.WriteLine("{0} '{1}' level {2} motion X {3} Y {4} W {5} H {6}", track.Index, track.Name,
                    videoTrack.CompositeNestingLevel, keyframe.PositionX, keyframe.PositionY, keyframe.Width, keyframe.Height);
                foreach (TrackEvent trackEvent in track.Events)
                {
                    Console.WriteLine("    event at {0} length {1} media '{2}'", trackEvent.Start, trackEvent.Length,
                        trackEvent.ActiveTake?.Media.TapeName);
                }
            }
            // Count is the number of tracks in the group.
            foreach (TrackGroup group in project.TrackGroups)
                Console.WriteLine("Group '{0}': {1} tracks", group.Name, group.Count);
        }
    }
}
