/*
 * Declares empty UserControl classes named after the groups of the Home, Online, Configuration and
 * View ribbon tabs. None of them has controls, code or layout of its own, so each is only a type
 * that code can create or refer to. Subroutine is the one exception: each instance carries two
 * public ButtonItems that are built with it.
 */
using System.Windows.Forms;
using DevComponents.DotNetBar;

// The groups of the ribbon's tabs. The main window's ribbon holds their buttons; only the
// Subroutine group has buttons of its own.
namespace WINDLDR.UserControls.Home
{
    public class Arrange : UserControl { }
    public class Bookmark : UserControl { }
    public class Clipboard : UserControl { }
    public class Editing : UserControl { }
    public class Find : UserControl { }
    public class Instruction : UserControl { }
    public class Line : UserControl { }
    public class Program : UserControl { }
    public class Text : UserControl { }

    /// <summary>
    /// The user-defined macro buttons of the Subroutine group.
    /// </summary>
    public class Subroutine : UserControl
    {
        /// <summary>
        /// Public fields so callers can place these buttons in a bar and attach Click handlers;
        /// nothing here adds them to a container or handles their clicks.
        /// </summary>
        public ButtonItem btnSubMenuNewUserDefinedMacro = new ButtonItem("btnSubMenuNewUserDefinedMacro", "New Macro");
        public ButtonItem btnSubMenuImportUserDefinedMacro = new ButtonItem("btnSubMenuImportUserDefinedMacro", "Import Macro");
    }
}

namespace WINDLDR.UserControls.Online
{
    public class AS_Interface : UserControl { }
    public class Communication : UserControl { }
    public class Monitors : UserControl { }
    public class PLC : UserControl { }
    public class Simulation : UserControl { }
    public class Transfer : UserControl { }
}

namespace WINDLDR.UserControls.Configuration
{
    public class FunctionAreaSettings : UserControl { }
    public class PLCs : UserControl { }
    public class RemoteIOSlave : UserControl { }
    public class SDCard : UserControl { }
}

namespace WINDLDR.UserControls.View
{
    public class Font : UserControl { }
    public class Ladder : UserControl { }
    public class ShowHide : UserControl { }
    public class Window : UserControl { }
    public class Workspace : UserControl { }
    public class Zoom : UserControl { }
}
