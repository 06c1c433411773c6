// Namespaces that the data-class files import but that hold no type.
namespace WindLDR.DataClasses.Utils { }
namespace WindLDR.Globals.Communications { }
namespace WindLDR.Globals.DDTMemory { }
namespace WindLDR.Globals.Memory { }
namespace WindLDR.Globals.PLCs { }
namespace WindLDR.Globals.Interfaces { }
namespace CommonExceptions { }
namespace ControlExpert.DataExchange { }
