/*
 * Lists recording states for view models; values are implicit, starting at zero.
 */
namespace NorvoVo.ViewModels
{
    public enum RecordingState
    {
        Recording,
        Pausing,
        Paused,
        Cancelling
    }
}
