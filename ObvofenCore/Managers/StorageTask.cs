/*
 * Holds the state of one load or save of a named file. StorageManager fills in the outcome and the
 * loaded profile, then passes the task to the completion callback.
 */
using System;

namespace Obvofen.Core.Managers
{
    public class StorageTask
    {
        public readonly StorageTaskType Type;
        public readonly string Filename;

        public bool Complete;
        public bool Success;
        /// <summary>
        /// The profile to be written, or the profile produced by a load.
        /// </summary>
        public PlayerProfile Context;

        public string FailReason;
        public bool AllowExit;

        public StorageTask(StorageTaskType type, string filename)
        {
            Type = type;
            Filename = filename;
            Complete = false;
            Success = false;
            Context = null;
        }
    }
}
