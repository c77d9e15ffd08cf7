// Stand-in for EasyStorage (SharedSaveDevice, SaveDeviceEventArgs, SaveDeviceEventResponse): a PC
// has no storage device selector, so a prompt selects the save folder on the next Update.
using System;
using System.IO;
using Microsoft.Xna.Framework;

namespace EasyStorage
{
    public enum SaveDeviceEventResponse
    {
        Force
    }

    public class SaveDeviceEventArgs : EventArgs
    {
        public SaveDeviceEventResponse Response { get; set; }
    }

    public class SharedSaveDevice : PCSaveDevice, IAsyncSaveDevice, IGameComponent, IUpdateable
    {
        bool promptPending;
        bool selected;

        // Nothing raises these on a PC; they are kept for the callers that subscribe.
#pragma warning disable CS0067
        public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
        public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
        public event EventHandler DeviceSelected;

        public event EventHandler<EventArgs> EnabledChanged;
        public event EventHandler<EventArgs> UpdateOrderChanged;
#pragma warning restore CS0067

        public bool Enabled { get { return true; } }
        public int UpdateOrder { get { return 0; } }

        /// <summary>
        /// True once the folder has been selected and while it exists.
        /// </summary>
        public bool IsReady { get { return selected && Directory.Exists(RootPath); } }

        public SharedSaveDevice() : base("TestChamber")
        {
        }

        public void Initialize()
        {
        }

        public void PromptForDevice()
        {
            promptPending = true;
        }

        public void Update(GameTime gameTime)
        {
            if (promptPending)
            {
                promptPending = false;
                Directory.CreateDirectory(RootPath);
                selected = true;
                if (DeviceSelected != null)
                    DeviceSelected(this, EventArgs.Empty);
            }
        }
    }
}
