// Stand-in for the PLC simulation (command 5011): it only marks the simulation as running or
// stopped; no program is executed.
using WindLDR.Globals.Functions;

namespace WINDLDR
{
    public static class PLCSimulation
    {
        /// <summary>
        /// Starts the simulation when it is stopped (and signals GlobalFunctions.AssociationWaitHandle
        /// that it has started), stops it otherwise.
        /// </summary>
        public static void Toggle()
        {
            GlobalFunctions.IsSimulationRunning = !GlobalFunctions.IsSimulationRunning;
            if (GlobalFunctions.IsSimulationRunning)
            {
                GlobalFunctions.AssociationWaitHandle.Set();
            }
        }
    }
}
