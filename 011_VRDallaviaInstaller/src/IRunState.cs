/*
 * Contract for a state that reports its RunState and can be entered and exited.
 */
namespace VR_Dallavia_Installer
{
    public interface IRunState
    {
        RunState GetState();

        bool EnterState();

        bool ExitState();
    }
}
