// Stand-in for the function block diagram (FBD) screen manager and its graphics settings. The
// program here has no FBD editor, so there are no FBD screens to manage or redraw.
using WindLDR.CommonInterfaces.TagManager;

namespace FBDScreenManager
{
    public class FBDScreenEntityManager
    {
        /// <summary>
        /// The FBD screens would share the program's tag provider; without screens nothing uses it.
        /// </summary>
        public FBDScreenEntityManager(ITagProvider tagProvider)
        {
        }
    }

    public class FBDGraphicsSettings
    {
        public static FBDGraphicsSettings Settings { get; } = new FBDGraphicsSettings();

        /// <summary>
        /// Applies the FBD preferences to the FBD screens; there are none to update.
        /// </summary>
        public void UpateAllProperties()
        {
        }
    }
}
