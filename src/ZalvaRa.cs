/*
 * Adds a custom command module to the Vegas host. InitializeModule stores the host and the project
 * frame size in Global, and GetCustomCommands registers a parent command that opens a dockable
 * window plus three key-bindable child commands. Those child commands call HandleInvoke on the
 * tool objects held in fields, without opening the dock. The first time the parent command runs,
 * it builds the dock: a header row of six tab buttons above six panels that share the body cell.
 * Each tab click recolors the buttons, refreshes the project settings, hides every panel and shows
 * its own panel. The tab handlers rely on buttonGroup and panelGroup, which exist only after the
 * dock has been built.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ScriptPortal.Vegas;
using ZalvaRa;

public class ZalvaRaModule : ICustomCommandModule
{
    /// <summary>
    /// Host instance passed to InitializeModule. The menu, dock and creator handlers use it, so
    /// none of them works before initialization.
    /// </summary>
    protected Vegas myVegas = null;

    /// <summary>
    /// Tool instances used only by the key-binding handlers. The dock builds its own, separate
    /// TrackCreator, TrackAssigner and TrackAnimator panels, so state in these objects is not
    /// shared with the visible tabs.
    /// </summary>
    TrackCreator trackCreator = new TrackCreator();
    TrackAssigner trackAssigner = new TrackAssigner();
    TrackAnimator trackAnimator = new TrackAnimator();

    Panel panelTrackCreator;
    Panel panelTrackAssigner;
    Panel panelTrackAnimator;
    Panel panelTrackTransitioner;
    Panel panelTools;
    Panel panelHelper;

    /// <summary>
    /// Every tab panel in the same order as buttonGroup. HideForms walks it, so any panel missing
    /// from it would stay visible when another tab is chosen. It stays null until the dock is
    /// built.
    /// </summary>
    Panel[] panelGroup;

    Button bTrackCreator;
    Button bTrackAssigner;
    Button bTrackAnimator;
    Button bTrackTransitioner;
    Button bTools;
    Button bHelper;

    /// <summary>
    /// Every tab button, read by ResetButtonColors to clear the highlight. It stays null until the
    /// dock is built, so HandleTabButton cannot run before then.
    /// </summary>
    Button[] buttonGroup;


    /// <summary>
    /// Parent command that shows the dock. The other three commands are registered as its children.
    /// </summary>
    CustomCommand invokeAMT = new CustomCommand(CommandCategory.Explorer, "LanroTec Multitrack Tool");
    CustomCommand amtTrackCreator = new CustomCommand(CommandCategory.Global, "LanroTec Track Creator");
    CustomCommand amtTrackAssigner = new CustomCommand(CommandCategory.Global, "LanroTec Track Assigner");
    CustomCommand amtTrackAnimator = new CustomCommand(CommandCategory.Global, "LanroTec Track Animator");

    public void InitializeModule(Vegas vegas)
    {

        myVegas = vegas;
        Global.Vegas = vegas;
        // Captures the project width and height once, when the module loads. Each tab click later
        // calls Global.RefreshProjectSettings before showing its panel.
        Global.ProjectSettings = new int[] {vegas.Project.Video.Width, vegas.Project.Video.Height };
        Global.BorderColor = Color.FromArgb(1, 1, 1, 1);
    }

    public ICollection GetCustomCommands()
    {

        invokeAMT.DisplayName = "LanroTec Multitrack Tool";
        invokeAMT.MenuPopup += HandleAMTMenuPopup;
        invokeAMT.Invoked += HandleAMTInvoked;

        amtTrackCreator.DisplayName = "LanroTec Track Creator";
        amtTrackCreator.Invoked += AmtTrackCreator_Invoked;
        // These flags keep the command out of menus and toolbars but let it be bound to a key. The
        // same pattern repeats for the other two child commands.
        amtTrackCreator.CanAddToMenu = false;
        amtTrackCreator.CanAddToToolbar = false;
        amtTrackCreator.CanAddToKeybindings = true;

        amtTrackAssigner.DisplayName = "LanroTec Track Assigner";
        amtTrackAssigner.Invoked += AmtTrackAssigner_Invoked;
        amtTrackAssigner.CanAddToMenu = false;
        amtTrackAssigner.CanAddToToolbar = false;
        amtTrackAssigner.CanAddToKeybindings = true;

        amtTrackAnimator.DisplayName = "LanroTec Track Animator";
        amtTrackAnimator.Invoked += AmtTrackAnimator_Invoked;
        amtTrackAnimator.CanAddToMenu = false;
        amtTrackAnimator.CanAddToToolbar = false;
        amtTrackAnimator.CanAddToKeybindings = true;


        invokeAMT.AddChild(amtTrackCreator);
        invokeAMT.AddChild(amtTrackAssigner);
        invokeAMT.AddChild(amtTrackAnimator);


        // The child commands are both attached to invokeAMT and returned in this collection
        // alongside the parent.
        return new CustomCommand[] { invokeAMT, amtTrackCreator, amtTrackAssigner, amtTrackAnimator };
    }

    void AmtTrackCreator_Invoked(object sender, EventArgs e)
    {
        trackCreator.HandleInvoke(myVegas);
        
    }

    void AmtTrackAssigner_Invoked(object sender, EventArgs e)
    {
        trackAssigner.HandleInvoke();
    }

    void AmtTrackAnimator_Invoked(object sender, EventArgs e)
    {
        trackAnimator.HandleInvoke();

    }

    void HandleAMTMenuPopup(object sender, EventArgs args)
    {
        // Checks the menu item when a dock view with this name is already loaded.
        CustomCommand item = (CustomCommand)sender;
        item.Checked = myVegas.FindDockView("LanroTec");
    }


    void HandleAMTInvoked(object sender, EventArgs args)
    {




        // ActivateDockView brings an existing "LanroTec" dock to the front and returns true, so the
        // panel, tabs and handlers are built only when no such dock exists yet.
        if (!myVegas.ActivateDockView("LanroTec"))
        {
            // Default and floating size of the dock. MinimumSize is set larger, at 500 by 500.
            Size dockSize = new Size(640, 480);

            DockableControl dock = new DockableControl("LanroTec");

            TableLayoutPanel tableLayout = new TableLayoutPanel();


            dock.PersistDockWindowState = true;
            dock.DefaultDockWindowStyle = DockWindowStyle.FloatRight;
            dock.DefaultFloatingSize = dockSize;
            dock.Size = dockSize;
            // Links the dock to invokeAMT, so the host can run that command to restore the window
            // whose state PersistDockWindowState keeps.
            dock.AutoLoadCommand = invokeAMT;
            dock.MinimumSize = new Size(500, 500);
            dock.BackColor = Global.BGColor();


            // The declared type is Panel, so each of these tool types derives from Panel. They are
            // fresh objects, separate from the field instances at the top of the class.
            panelTrackCreator = new TrackCreator();
            panelTrackAssigner = new TrackAssigner();
            panelTrackAnimator = new TrackAnimator();
            panelTrackTransitioner = new TrackAnimator();
            panelTools = new ToolsTab();
            panelHelper = new HelpTab();

            // Every panel gets the dock's minimum size, so shrinking the dock cannot collapse a
            // tab below 500 by 500.
            panelTrackCreator.MinimumSize = dock.MinimumSize;
            panelTrackAssigner.MinimumSize = dock.MinimumSize;
            panelTrackAnimator.MinimumSize = dock.MinimumSize;
            panelTrackTransitioner.MinimumSize = dock.MinimumSize;
            panelTools.MinimumSize = dock.MinimumSize;
            panelHelper.MinimumSize = dock.MinimumSize;

            bTrackCreator = new ThemedButton();
            bTrackCreator.Text = "Track Creator";
            bTrackCreator.Click += TrackCreator_Click;
            bTrackCreator.Width = 120;
            // Buttons are chained left to right, each starting at the previous button's right
            // edge. With widths 120, 80, 80 and 100, the x positions are 0, 120, 200 and 280.
            // Tools then starts at 380 + 20 = 400 and Help at 450.
            bTrackCreator.Location = new Point(0, 1);
            bTrackCreator.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            bTrackCreator.FlatAppearance.BorderColor = Global.UnmarkedColor();

            bTrackAssigner = new ThemedButton();
            bTrackAssigner.Text = "Assign";
            bTrackAssigner.Click += TrackAssigner_Click;
            bTrackAssigner.Width = 80;
            bTrackAssigner.Location = new Point(bTrackCreator.Left + bTrackCreator.Width, bTrackCreator.Top);
            bTrackAssigner.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            bTrackAssigner.FlatAppearance.BorderColor = Global.UnmarkedColor();

            bTrackAnimator = new ThemedButton();
            bTrackAnimator.Text = "Animate";
            bTrackAnimator.Click += TrackAnimator_Click;
            bTrackAnimator.Width = 80;
            bTrackAnimator.Location = new Point(bTrackAssigner.Left + bTrackAssigner.Width, bTrackCreator.Top);
            bTrackAnimator.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            bTrackAnimator.FlatAppearance.BorderColor = Global.UnmarkedColor();

            bTrackTransitioner = new ThemedButton();
            bTrackTransitioner.Text = "Transition";
            bTrackTransitioner.Click += TrackTransitioner_Click;
            bTrackTransitioner.Width = 100;
            bTrackTransitioner.Location = new Point(bTrackAnimator.Left + bTrackAnimator.Width, bTrackCreator.Top);
            bTrackTransitioner.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            bTrackTransitioner.FlatAppearance.BorderColor = Global.UnmarkedColor();

            bTools = new ThemedButton();
            bTools.Text = "Tools";
            bTools.Click += Tools_Click;
            bTools.Width = 50;
            // The extra 20 pixels open a gap between the four tool tabs and the Tools and Help
            // buttons.
            bTools.Location = new Point(bTrackTransitioner.Left + bTrackTransitioner.Width + 20, bTrackCreator.Top);
            bTools.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            bTools.FlatAppearance.BorderColor = Global.UnmarkedColor();

            bHelper = new ThemedButton();
            bHelper.Text = "Help";
            bHelper.Click += Helper_Click;
            bHelper.Width = 50;
            bHelper.Location = new Point(bTools.Left + bTools.Width, bTools.Top);
            bHelper.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            bHelper.FlatAppearance.BorderColor = Global.UnmarkedColor();

            buttonGroup = new Button[] { bTrackCreator, bTrackAssigner, bTrackAnimator, bTrackTransitioner, bTools, bHelper };
            panelGroup = new Panel[] { panelTrackCreator, panelTrackAssigner, panelTrackAnimator, panelTrackTransitioner, panelTools, panelHelper };

            Label separator = new Label();
            separator.BorderStyle = BorderStyle.FixedSingle;
            separator.BackColor = Global.UnmarkedColor();
            separator.Size = new Size(2000, 1);
            // A 1-pixel line along the bottom edge of the buttons. With button height h, it sits
            // at y = h.
            separator.Location = new Point(0, bTrackCreator.Top + bTrackCreator.Height - 1);

            Label separator2 = new Label();
            separator2.BackColor = Global.UnmarkedColor();
            // A 20-pixel colored band directly under the line, at y = h + 1.
            separator2.Size = new Size(2000, 20);
            separator2.Location = new Point(0, separator.Top + separator.Height);
            separator2.BorderStyle = BorderStyle.None; 


            // Height of the header row. It equals h + 1 + 20 + 2, so a 23-pixel button gives 46.
            int headerTopRow = separator2.Top + separator2.Height + 2;

            Panel headerBar = new Panel();
            headerBar.Dock = DockStyle.Fill;
            headerBar.Padding = new Padding(0);
            headerBar.Margin = new Padding(0);      


            tableLayout.Dock = DockStyle.Fill;
            tableLayout.ColumnCount = 1;
            tableLayout.RowCount = 2;

            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            // The first row has a fixed height of headerTopRow, so the header never grows. The
            // panels go into row 1.
            tableLayout.RowStyles.Add(new RowStyle(SizeType.Absolute, headerTopRow));

            tableLayout.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            tableLayout.Padding = new Padding(0);

            tableLayout.MinimumSize = dock.MinimumSize;


            headerBar.Controls.Add(bTrackCreator);
            headerBar.Controls.Add(bTrackAssigner);
            headerBar.Controls.Add(bTrackAnimator);
            headerBar.Controls.Add(bTrackTransitioner);
            headerBar.Controls.Add(bTools);
            headerBar.Controls.Add(bHelper);
            headerBar.Controls.Add(separator);
            // Index 0 brings the line to the front of the z-order, so it draws over the lower edge
            // of the buttons instead of behind them.
            headerBar.Controls.SetChildIndex(separator, 0);
            headerBar.Controls.Add(separator2);
            
            tableLayout.Controls.Add(headerBar, 0, 0);
            // All six panels are placed in column 0, row 1. Which one is visible is controlled
            // only through HideForms and Show.
            tableLayout.Controls.Add(panelTrackCreator, 0, 1);
            tableLayout.Controls.Add(panelTrackAssigner, 0, 1);
            tableLayout.Controls.Add(panelTrackAnimator, 0, 1);
            tableLayout.Controls.Add(panelTrackTransitioner, 0, 1);
            tableLayout.Controls.Add(panelTools, 0, 1);
            tableLayout.Controls.Add(panelHelper, 0, 1);


            dock.Controls.Add(tableLayout);

            // Location is overridden by Dock = Fill below. Margin 5 keeps a 5-pixel gap around
            // each panel inside its cell.
            panelTrackCreator.Location = new Point(0, 0);
            panelTrackAssigner.Location = new Point(0, 0);
            panelTrackAnimator.Location = new Point(0, 0);
            panelTrackTransitioner.Location = new Point(0, 0);
            panelTools.Location = new Point(0, 0);
            panelHelper.Location = new Point(0, 0);

            panelTrackCreator.Dock = DockStyle.Fill;
            panelTrackCreator.Margin = new Padding(5);
            panelTrackAssigner.Dock = DockStyle.Fill;
            panelTrackAssigner.Margin = new Padding(5);
            panelTrackAnimator.Dock = DockStyle.Fill;
            panelTrackAnimator.Margin = new Padding(5);
            panelTrackTransitioner.Dock = DockStyle.Fill;
            panelTrackTransitioner.Margin = new Padding(5);
            panelTools.Dock = DockStyle.Fill;
            panelTools.Margin = new Padding(5);
            panelHelper.Dock = DockStyle.Fill;
            panelHelper.Margin = new Padding(5);

            PictureBox logo = new PictureBox();
            logo.Image = ZalvaRa.Properties.Resources.aca;
            // Placed from the dock's initial size: 640 - 195 = 445 and 480 - 40 = 440. The
            // 200-pixel width reaches 5 pixels past the right edge. The bottom-right anchor keeps
            // the logo in that corner when the dock is resized.
            logo.Location = new Point(dock.Width - 195, dock.Height - 40);
            logo.Size = new Size(200, 40);
            logo.SizeMode = PictureBoxSizeMode.StretchImage;
            logo.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;

            dock.Controls.Add(logo);
            // Index 0 puts the logo in front of the table layout, which fills the whole dock.
            dock.Controls.SetChildIndex(logo, 0);

            // Selects the first tab before the dock is shown, so it opens with only the creator
            // panel visible. This call must come after buttonGroup and panelGroup are assigned,
            // because HandleTabButton and HideForms iterate over them.
            TrackCreator_Click(bTrackCreator, args);
            myVegas.LoadDockView(dock);

        }
        
    }

    void TrackCreator_Click(object sender, EventArgs e)
    {
        // The sender must be a Button. Any other sender becomes null through the as cast, and
        // HandleTabButton then fails on it.
        HandleTabButton(sender as Button);



        Global.RefreshProjectSettings();
        HideForms();
        panelTrackCreator.Show();
    }

    void TrackAssigner_Click(object sender, EventArgs e)
    {
        HandleTabButton(sender as Button);
        Global.RefreshProjectSettings();
        // Reloads the assigner's track list through a static call before its panel is shown, so
        // the list reflects the current project.
        FormTrackAssigner.RefreshTrackList();
        HideForms();
        // Only the Show call is guarded. Any exception it raises is reported in a message box with
        // its message, and the panel stays hidden.
        try
        {
            panelTrackAssigner.Show();
        }
        catch (Exception err)
        {
            MessageBox.Show("Catcher caught an Error. \n " +
                "\nPlease inform me at: info@contact.example " +
                "\n\n" + err.Message);
        }
        

    }

    void TrackAnimator_Click(object sender, EventArgs e)
    {
        HandleTabButton(sender as Button);


        Global.RefreshProjectSettings();
        HideForms();
        panelTrackAnimator.Show();
    }
    void TrackTransitioner_Click(object sender, EventArgs e)
    {
        HandleTabButton(sender as Button);


        Global.RefreshProjectSettings();
        HideForms();
        panelTrackTransitioner.Show();
    }

    void Tools_Click(object sender, EventArgs e)
    {
        HandleTabButton(sender as Button);


        Global.RefreshProjectSettings();
        HideForms();
        panelTools.Show();
    }
    void Helper_Click(object sender, EventArgs e)
    {
        HandleTabButton(sender as Button);


        Global.RefreshProjectSettings();
        HideForms();
        panelHelper.Show();
    }

    /// <summary>
    /// Clears all highlights first, so exactly one tab button is marked after each click.
    /// </summary>
    void HandleTabButton(Button b)
    {
        ResetButtonColors();
        b.BackColor = Global.ButtonColor();
        b.FlatAppearance.BorderColor = Global.LineColor();
    }
    void ResetButtonColors()
    {
        foreach(Button b in buttonGroup)
        {
            b.BackColor = Global.BGColor();
            b.FlatAppearance.BorderColor = Global.UnmarkedColor();
        }
    }

    void HideForms()
    {
        // Hides every panel, so the caller's following Show leaves just one panel visible in the
        // shared cell.
        foreach(Panel p in panelGroup)
        {
            p.Hide();
        }
    }


}
