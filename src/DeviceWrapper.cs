using System;
using Xamarin.Forms;

namespace Tricycle.UI
{
    public interface IDevice
    {
        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceWrapper : IDevice
    {
        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }
}
