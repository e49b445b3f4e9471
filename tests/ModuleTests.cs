/*
 * Drives the loaded module the way the editor would, through its custom commands and the dock they
 * open, and checks what appears on screen. Commands are raised directly and message boxes are
 * caught and closed by Host.Answering, so no test waits on a user.
 */
using System.Linq;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using Xunit;

namespace ZalvaRa.Tests
{
    public class ModuleTests
    {
        [Fact]
        public void LoadsCommandsAndOpensOneDockWithSixTabs()
        {
            using (Host host = new Host())
            {
                // The first command is the parent; its children are the remaining three, in the
                // same order.
                Assert.Equal(new[] { "LanroTec Multitrack Tool", "LanroTec Track Creator", "LanroTec Track Assigner", "LanroTec Track Animator" },
                    host.Commands.Select(command => command.Name));
                Assert.Equal(host.Commands.Skip(1), host.Command("LanroTec Multitrack Tool").Children);

                CustomCommand open = host.Command("LanroTec Multitrack Tool");
                // The menu check follows whether the dock is open: false before it is shown, true
                // after.
                open.RaiseMenuPopup();
                Assert.False(open.Checked);

                DockableControl dock = host.OpenDock();
                Assert.Equal("LanroTec", dock.DisplayTitle);
                string[] tabs = { "Track Creator", "Assign", "Animate", "Transition", "Tools", "Help" };
                Assert.All(tabs, text => Assert.NotNull(Host.Find<Button>(dock, button => button.Text == text)));
                Assert.NotNull(Host.Find<PictureBox>(dock, box => box.Image != null));
                open.RaiseMenuPopup();
                Assert.True(open.Checked);

                // Invoking the command again while the dock is open must not add a second dock
                // window.
                open.RaiseInvoked();
                Assert.Single(Application.OpenForms.Cast<Form>(), form => form.Controls.OfType<DockableControl>().Any());
            }
        }

        [Fact]
        public void AssignerAndAnimatorShortcutsShowTheirMessage()
        {
            using (Host host = new Host())
            {
                // Each shortcut shows just one message box, whose text Answering returns after
                // closing it with OK.
                Assert.Equal(new[] { "You have invoked Track Assigner" },
                    Host.Answering(() => host.Command("LanroTec Track Assigner").RaiseInvoked()));
                Assert.Equal(new[] { "You have invoked TrackAnimator" },
                    Host.Answering(() => host.Command("LanroTec Track Animator").RaiseInvoked()));
            }
        }

        [Fact]
        public void HelpTabShowsTheHelpText()
        {
            using (Host host = new Host())
            {
                host.OpenDock();
                // Tab clicks the button and returns the one visible panel, so the label search
                // covers only the help page.
                Control help = host.Tab("Help");
                Label text = Host.Find<Label>(help, label => label.Text.StartsWith("LanroTec Multitrack Tool"));
                Assert.Contains("Track Creator", text.Text);
                Assert.True(text.Visible);
            }
        }
    }
}
