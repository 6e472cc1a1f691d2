/*
 * A small event hub between view models and pages. Callers use the Raise and Alert methods, and
 * App subscribes to the modal and alert events and turns them into navigation. A raise with no
 * subscriber does nothing. DeviceWrapper forwards to Xamarin's Device, so main-thread dispatch
 * sits behind IDevice and can be injected.
 */
using Xamarin.Forms;

namespace Tricycle.UI
{
    /// <summary>
    /// App pushes ConfigPage for Config and PreviewPage for any other value.
    /// </summary>
    public enum Modal
    {
        Config,
        Preview
    }

    public interface IAppManager
    {
        event Action<Modal> ModalOpened;
        event Action ModalClosed;
        event Action<string> TemplateSaved;
        event Action<string> TemplateApplied;
        event Action<string, string> AlertRaised;

        void RaiseModalOpened(Modal modal);
        void RaiseModalClosed();
        void RaiseTemplateSaved(string name);
        void RaiseTemplateApplied(string name);
        void Alert(string title, string message);
    }

    public class AppManager : IAppManager
    {
        public event Action<Modal> ModalOpened;
        public event Action ModalClosed;
        public event Action<string> TemplateSaved;
        public event Action<string> TemplateApplied;
        public event Action<string, string> AlertRaised;

        public void RaiseModalOpened(Modal modal) => ModalOpened?.Invoke(modal);
        public void RaiseModalClosed() => ModalClosed?.Invoke();
        public void RaiseTemplateSaved(string name) => TemplateSaved?.Invoke(name);
        public void RaiseTemplateApplied(string name) => TemplateApplied?.Invoke(name);
        public void Alert(string title, string message) => AlertRaised?.Invoke(title, message);
    }

    public interface IDevice
    {
        void BeginInvokeOnMainThread(Action action);
    }

    public class DeviceWrapper : IDevice
    {
        public void BeginInvokeOnMainThread(Action action) => Device.BeginInvokeOnMainThread(action);
    }
}
