/*
 * Repeats the view-model RecordingState names and order as a separate Views type.
 */
namespace NorvoVo.Views
{
    public enum RecordingState
    {
        Recording,
        Pausing,
        Paused,
        Cancelling
    }
}
