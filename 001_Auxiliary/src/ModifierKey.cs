namespace Auxiliary
{
    /// <summary>
    /// Represents modifier keys (Ctrl, Shift, Alt, Windows).
    /// </summary>
    public enum ModifierKey
    {
        /// <summary>
        /// The Ctrl modifier key.
        /// </summary>
        Ctrl,

        /// <summary>
        /// The Shift modifier key.
        /// </summary>
        Shift,

        /// <summary>
        /// The Alt modifier key.
        /// </summary>
        Alt,

        /// <summary>
        /// The Windows modifier key.
        /// </summary>
        Windows
    }
}
