namespace Obvofen.Core
{
    /// <summary>
    /// Left or Right thumbstick IDs.
    /// </summary>
    public enum ThumbID
    {
        /// <summary>
        /// Selects which stick IsClicked reads; menus navigate with Left.
        /// </summary>
        Left, Right
    }
}
