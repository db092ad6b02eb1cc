/*
 * Hooks a pack assembly gives the host: one runs before the tabs are built and one on exit.
 */
namespace EldaNo
{
    public interface IPackEntryPoint
    {
        void OnBeforeLoadTabs();
        void OnExit();
    }
}
