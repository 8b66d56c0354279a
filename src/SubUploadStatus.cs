/*
 * Upload states for a Sub, persisted as numbers, so the explicit values must stay fixed.
 */
namespace BrineRio
{
    public enum SubUploadStatus
    {
        Error = 0,
        Unmarked = 1,
        Marked = 2,
        Completed = 3,
        InProgress = 4
    }
}
