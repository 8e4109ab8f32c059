using System.Windows;

namespace Com.Zenvalor.Phoebe.PhoebeGlobalUI
{
    /// <summary>
    /// Custom data format names used in drag-and-drop data objects; both sides of a drag must use
    /// the same string.
    /// </summary>
    public static class NEDataFormats
    {
        /// <summary>
        /// Represents a list box data format used by the list box control,
        /// for use with the <see cref=" DragDropEffects.All"/> drag action.
        /// </summary>
        /// <remarks>
        /// <para>Custom Format is string</para>
        /// </remarks>
        public static readonly string ListboxFiles = "ListboxFiles";
    }
}
