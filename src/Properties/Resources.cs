using System.Drawing;
using System.IO;
using System.Reflection;

namespace ZalvaRa.Properties
{
    /// <summary>
    /// The resources the tabs show, embedded in the assembly: the help text of the Help tab and
    /// the logo in the dock's lower-right corner.
    /// </summary>
    internal static class Resources
    {
        internal static string HelpFile
        {
            get
            {
                using (StreamReader reader = new StreamReader(Open("HelpFile.txt")))
                    return reader.ReadToEnd();
            }
        }

        internal static Image aca
        {
            get { return Image.FromStream(Open("aca.png")); }
        }

        static Stream Open(string name)
        {
            return Assembly.GetExecutingAssembly().GetManifestResourceStream("ZalvaRa.Properties." + name);
        }
    }
}
