using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace Obvofen.Core.Managers
{
    /// <summary>
    /// Drives a load or save through device selection, container opening and the file task, one
    /// step per Update call while the Guide is closed, and reports each outcome once through the
    /// callback.
    /// </summary>
    public class StorageManager : IDisposable
    {
        public const string STR_PLAYER_DIZ = "player.diz";

        /// <summary>
        /// 2 * 1024 * 1024 = 2,097,152 bytes, the free space Load requires before it touches the
        /// file.
        /// </summary>
        const long MINIMUM_FREE_BYTES = 2 * 1024 * 1024;

        IAsyncResult asyncResult;
        IAsyncResult asyncResultB;
        Action<StorageTask> OnComplete;

        internal StorageDevice Device;
        internal StorageContainer Container;
        internal StorageTask CurrentTask;

        bool startSelectDevice;
        bool startOpenContainer;

        internal bool IsEnabled { get; private set; }

        public StorageManager()
        {
        }

        public void Initialize()
        {
            Device = null;
            Container = null;

            // Both fields were just set to null, so this test always passes and storage is always
            // enabled.
            if (Device == null || Container == null)
            {
                IsEnabled = true;
            }
        }

        /// <summary>
        /// Only queues the work; the selector opens on the next Update in which the Guide is not
        /// visible.
        /// </summary>
        public void TryLoad(Action<StorageTask> callback)
        {
            CurrentTask = new StorageTask(StorageTaskType.Load, STR_PLAYER_DIZ);
            OnComplete = callback;
            startSelectDevice = true;
        }




        //WARNING: This method runs on a seperate thread and must not
        //call any members that are not thread safe. For example, 
        //passing XNA type such as Vector3's are definatly not thread 
        //safe and so should ONLY be passed via the CurrentTask.Context
        private void Load()
        {
            try
            {
                // The space check comes first, so a full device fails without creating or reading
                // the profile.
                if (Container.StorageDevice.FreeSpace < MINIMUM_FREE_BYTES)
                {
                    //There is not enough space on the storage device
                    CurrentTask.Success = false;
                    CurrentTask.Complete = true;
                    CurrentTask.FailReason = "Sorry this device does not have enough space to store the save game data for Obvofen, 2MB is required.";
                    CurrentTask.AllowExit = true;
                }
                else
                {
                    // A first run writes a profile before reading it, so the read below always
                    // finds a file.
                    if (!Container.FileExists(CurrentTask.Filename))
                    {
                        //file does not exist, create it
                        bool read = false;
                        try
                        {
                            using (Stream stream = Container.OpenFile(CurrentTask.Filename, FileMode.OpenOrCreate, FileAccess.Write))
                            {
                                // An existing in-memory profile is written in preference to a
                                // fresh one, so progress made before any save exists is kept.
                                CurrentTask.Context = Engine.PlayerProfile != null ? Engine.PlayerProfile : PlayerProfile.Create();
                                CurrentTask.Context.SerializeTo(stream);
                            }
                            read = true;
                        }
                        catch (Exception ex)
                        {
                            CurrentTask.FailReason = "Unable to create a new Obvofen profile because of the following reason; " + ex.Message;
                            CurrentTask.AllowExit = true;
                            read = false;
                        }

                        // Returns without calling the callback; CarryOutTask still disposes the
                        // container and makes the single report.
                        if (!read)
                        {
                            CurrentTask.Success = false;
                            CurrentTask.Complete = true;
                            return;
                        }
                    }

                    //now read from it
                    using (Stream stream = Container.OpenFile(CurrentTask.Filename, FileMode.Open, FileAccess.Read))
                    {
                        // A loaded profile with at least one completed level wins over the file,
                        // so the stream is only read when no progress is held in memory.
                        var profile = Engine.PlayerProfile != null && Engine.PlayerProfile.Levels.Count(t => t.IsComplete) > 0 ? Engine.PlayerProfile : PlayerProfile.DeserializeFrom(stream);
                        // A profile with zero levels is treated as blank and replaced by a new one
                        // instead of failing.
                        if (profile.Levels.Count > 0)
                        {
                            CurrentTask.Success = true;
                            CurrentTask.Complete = true;
                            CurrentTask.Context = profile;
                        }
                        else
                        {
                            //file is blank so create a new one
                            CurrentTask.Context = PlayerProfile.Create();
                            CurrentTask.Success = true;
                            CurrentTask.Complete = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                CurrentTask.Success = false;
                CurrentTask.Complete = true;
                CurrentTask.FailReason = e.Message;
                CurrentTask.AllowExit = true;
                // CarryOutTask makes the single report.
            }
        }

        public void TrySave(PlayerProfile profile, Action<StorageTask> callback)
        {
            CurrentTask = new StorageTask(StorageTaskType.Save, STR_PLAYER_DIZ);
            // The profile parameter is not used; the task always saves Engine.PlayerProfile.
            CurrentTask.Context = Engine.PlayerProfile;
            OnComplete = callback;

            // With both device and container open the save runs at once, and nothing is queued.
            if (Device != null && Container != null)
            {
                //complete task now
                CarryOutTask();
                return;
            }

            // A known device only needs its container reopened; the return skips the selector.
            if (Device != null && Container == null)
            {
                //open container only
                startOpenContainer = true;
                return;
            }

            startSelectDevice = true;
        }

        //WARNING: This method runs on a seperate thread and must not
        //call any members that are not thread safe. For example, 
        //passing XNA type such as Vector3's are definatly not thread 
        //safe and so should ONLY be passed via the CurrentTask.Context
        private void Save()
        {
            try
            {
                // Deleting first means the new stream starts empty, so a shorter profile leaves no
                // bytes from an older, longer file.
                if (Container.FileExists(CurrentTask.Filename))
                {
                    Container.DeleteFile(CurrentTask.Filename);
                }

                using (Stream stream = Container.OpenFile(CurrentTask.Filename, FileMode.OpenOrCreate, FileAccess.Write))
                {
                    CurrentTask.Context.SerializeTo(stream);
                }

                CurrentTask.Success = true;
                CurrentTask.Complete = true;
            }
            catch (Exception e)
            {
                // Any failure, IO or not, is reported once by CarryOutTask, which also releases
                // the container.
                CurrentTask.Success = false;
                CurrentTask.Complete = true;
                CurrentTask.FailReason = e.Message;
            }
        }

        //WARNING: This method runs on a seperate thread and must not
        //call any members that are not thread safe. For example, 
        //passing XNA type such as Vector3's are definatly not thread 
        //safe and so should ONLY be passed via the CurrentTask.Context
        private void SelectDevice()
        {
            // Cleared first so GetDevice sees only the device chosen in this selector pass.
            Device = null;
            StorageDevice.BeginShowSelector(Engine.Input.CurrentPlayerIndex, GetDevice, null);
        }

        //WARNING: This method runs on a seperate thread and must not
        //call any members that are not thread safe. For example, 
        //passing XNA type such as Vector3's are definatly not thread 
        //safe and so should ONLY be passed via the CurrentTask.Context
        private void GetDevice(IAsyncResult result)
        {
            Device = StorageDevice.EndShowSelector(result);

            // A device that was returned but has since been disconnected fails the same way as a
            // cancelled selector.
            if (Device != null && Device.IsConnected)
            {
                startOpenContainer = true;
            }
            else
            {
                // Clearing both flags stops Update from reopening the selector after a failure.
                startSelectDevice = false;
                startOpenContainer = false;
                CurrentTask.FailReason = "A device must be selected so that Obvofen can remember your preferences and progress through the game.\n\nObvofen requires no more than 2 MB of space for this task.";
                CurrentTask.Complete = true;
                CurrentTask.Success = false;
                CurrentTask.AllowExit = true;
                if (OnComplete != null) { OnComplete(CurrentTask); }
            }
        }

        //WARNING: This method runs on a seperate thread and must not
        //call any members that are not thread safe. For example, 
        //passing XNA type such as Vector3's are definatly not thread 
        //safe and so should ONLY be passed via the CurrentTask.Context
        private void OpenContainer(IAsyncResult result)
        {
            Container = Device.EndOpenContainer(result);

            // A null container leads to the failure report below.
            if (Container != null && result.IsCompleted)
            {
                //we have required now so carry out save task
                CarryOutTask();
            }
            else
            {
                //we did not open the container
                startSelectDevice = false;
                startOpenContainer = false;
                CurrentTask.FailReason = "Sorry but Obvofen was unable to open the device you chose, please either try again or select another.";
                CurrentTask.Complete = true;
                CurrentTask.Success = false;
                CurrentTask.AllowExit = true;
                if (OnComplete != null) { OnComplete(CurrentTask); }
            }
        }

        private void CarryOutTask()
        {
            switch (CurrentTask.Type)
            {
                case StorageTaskType.Save:
                    Save();
                    break;
                case StorageTaskType.Load:
                    Load();
                    break;
            }

            // The container is released after every task, so each later save or load has to reopen
            // it.
            Container.Dispose();
            Container = null;

            if (OnComplete != null) { OnComplete(CurrentTask); }
        }

        internal void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            // The selector needs the Guide closed; while it is open the request waits until a
            // later frame.
            if (startSelectDevice && !Guide.IsVisible)
            {
                startSelectDevice = false;
                EnsureGuideIsNotOpen();
                SelectDevice();
            }

            if (startOpenContainer && !Guide.IsVisible)
            {
                //We need to call open container asynchronously as it brings up the XBOX drive selection
                startOpenContainer = false;

                // A device unplugged between selection and opening sends the flow back to device
                // selection.
                if (Device.IsConnected)
                {
                    EnsureGuideIsNotOpen();
                    Device.BeginOpenContainer("Obvofen", OpenContainer, null);
                }
                else
                {
                    startSelectDevice = true;
                }
            }
        }



        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Container != null)
                {
                    Container.Dispose();
                    Container = null;
                }

                if (Device != null)
                {
                    Device = null;
                }
            }
        }

        /// <summary>
        /// Waits in 10 ms steps for at most 5 seconds (500 waits), then gives up and returns with
        /// the Guide possibly still open.
        /// </summary>
        void EnsureGuideIsNotOpen()
        {
            TimeSpan waited = TimeSpan.Zero;
            TimeSpan limit = TimeSpan.FromSeconds(5);

            // Blocks the calling thread, which for Update is the game loop.
            while (Guide.IsVisible && waited < limit)
            {
                waited += TimeSpan.FromMilliseconds(10);
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Lets a caller that is going away detach its callback so it is not invoked after it has
        /// gone.
        /// </summary>
        internal void ClearHandlers(Action<StorageTask> callbackToClear)
        {
            OnComplete -= callbackToClear;
        }
    }
}
