/*
 * Loads a LIN device from a data file, given as the first argument or the bundled default, and
 * creates a LIN monitoring platform on it. The platform is shown in a property grid, beside an
 * interface selection tree with an OK button. The process returns 1 when the file can't be read or
 * the platform can't be created, and 0 once the window is closed.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using torneTec.ControlDesk.Devices.LIN;
using torneTec.PlatformObjects;
using torneTec.PlatformObjects.LIN;

namespace LINMonitoringExample
{
    /// <summary>
    /// Does the host program's part: creates the LIN monitoring platform on the LIN device read from
    /// a data file and shows it in a property grid beside the LIN interface selection control.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string dataFile = args.Length > 0 ? args[0] : Path.Combine("stubs", "lin-device.txt");
            LinDevice device;
            try
            {
                device = LinDevice.Load(dataFile);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException)
            {
                Console.Error.WriteLine("The LIN device data file cannot be read: " + e.Message);
                return 1;
            }

            LINMonitoringPlatform platform = new LINMonitoringPlatform();
            if (!platform.Create(null, device))
            {
                Console.Error.WriteLine("The LIN monitoring platform cannot be created on the device.");
                return 1;
            }

            torneTec.Visualization.PropertyGrid.PropertyGridLists.Register(typeof(LINMonitoringPlatform).Assembly);
            Application.EnableVisualStyles();
            // Alphabetical: Mono's categorized grid drops a property named like its category ("LIN settings").
            PropertyGrid grid = new PropertyGrid { Dock = DockStyle.Fill, PropertySort = PropertySort.Alphabetical, SelectedObject = platform };
            DSLINInterfaceSelectionControl selection = new DSLINInterfaceSelectionControl { Dock = DockStyle.Fill };
            selection.BuildTree(platform.InterfaceSelection);
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
            // The OK button writes the checked channel to the platform, or shows an error when
            // none is checked.
            ok.Click += (sender, e) =>
            {
                LINSelectedChannelIdentity choice;
                if (selection.GetSelectedChannel(out choice))
                {
                    platform.InterfaceSelectionForPropertyGrid.WriteSelectedChannel(choice);
                }
                else
                {
                    selection.ShowNoSelectionPerformedError();
                }
                // The tree is rebuilt and the grid refreshed in either case, so both show what the
                // platform now holds.
                selection.BuildTree(platform.InterfaceSelection);
                grid.Refresh();
            };

            SplitContainer split = new SplitContainer { Dock = DockStyle.Fill };
            split.Panel1.Controls.Add(grid);
            split.Panel2.Controls.Add(selection);
            split.Panel2.Controls.Add(ok);
            Form window = new Form { Text = "LIN monitoring platform", ClientSize = new Size(1100, 500) };
            window.Controls.Add(split);
            // The splitter is set only once the window has its size, giving the grid three fifths
            // of the width, e.g. 1100 * 3 / 5 = 660 pixels.
            window.Load += (sender, e) => split.SplitterDistance = window.ClientSize.Width * 3 / 5;
            Application.Run(window);
            return 0;
        }
    }
}
