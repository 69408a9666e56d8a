namespace Obvofen.Core.Factories.Scenes
{
    /// <summary>
    /// A controls option, showing the answer for each question.
    /// </summary>
    public enum OptionYesNo
    {
        /// <summary>
        /// Declared in this order so No is 0 and Yes is 1.
        /// </summary>
        No, Yes
    }

    /// <summary>
    /// An enumeration that tells what state a Xbox Live sign-in action is.
    /// </summary>
    public enum SignInState
    {
        /// <summary>
        /// None is value 0, the default before any sign-in is attempted.
        /// </summary>
        None, WaitingForInput, SignedIn, Failed
    }

    /// <summary>
    /// Allows a message box to know whether it's on-screen, off-screen or fading out.
    /// </summary>
    public enum MessageBoxState
    {
        /// <summary>
        /// Hidden is value 0, the default for a new message box.
        /// </summary>
        Hidden, Shown, FadingOut
    }
}

namespace Obvofen.Core.Managers
{
    /// <summary>
    /// The state of the component that loads from and saves to persistent storage.
    /// </summary>
    public enum StorageState
    {
        /// <summary>
        /// Ready and in-progress states alternate in turn until ReadyToGo.
        /// </summary>
        NotReady, ReadyToSelectStorageDevice, SelectingStorageDevice, ReadyToOpenStorageContainer, OpeningStorageContainer, ReadyToGo
    }

    /// <summary>
    /// The type of task initiated as a storage component.
    /// </summary>
    public enum StorageTaskType
    {
        Load, Save
    }
}
