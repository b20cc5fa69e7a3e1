/*
 * Four run states, declared as welcome, custom, installing and complete.
 */
namespace VR_Dallavia_Installer
{
    public enum RunState
    {
        Welcome,
        Custom,
        Installing,
        Complete
    }
}
