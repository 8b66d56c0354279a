/*
 * Dialog outcome values, and an interface for pages that hold a DialogResult and a handler taking
 * a T.
 */
using System;

namespace BrineRio.Views
{
    public enum DialogResult
    {
        Abort,
        Cancel,
        Ignore,
        No,
        None,
        Ok,
        Retry,
        Yes
    }

    public interface DialogResultPage<T>
    {
        DialogResult DialogResult { get; set; }
        Action<T> DialogResultHandler { get; set; }
    }
}
