/*
 * Connects a Xamarin.Forms page to a MainViewModel built from services in the shared IoC
 * container, the caller's app manager and the default destination directory. The page binds to
 * that view model, passes job requests through to it, and tells it when the page appears or
 * disappears.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Abstractions;

using Xamarin.Forms;
using Xamarin.Essentials;

using Tricycle.Globalization;
using Tricycle.IO;
using Tricycle.Media;
using Tricycle.Models;
using Tricycle.Models.Config;
using Tricycle.Models.Jobs;
using Tricycle.Models.Templates;
using Tricycle.UI.ViewModels;
using Tricycle.Utilities;


namespace Tricycle.UI.Pages
{
    [DesignTimeVisible(true)]
    public partial class MainPage : ContentPage
    {
        private MainViewModel _viewModel;

        public MainPage(IAppManager appManager)
        {
            // Loads the XAML-defined controls first, so their bindings pick up the view model once
            // BindingContext is assigned below.
            InitializeComponent();

            // Every dependency except appManager comes from AppState.IocContainer; appManager is
            // supplied by whoever creates the page.
            _viewModel = new MainViewModel(
                AppState.IocContainer.GetInstance<IFileBrowser>(),
                AppState.IocContainer.GetInstance<IMediaInspector>(),
                AppState.IocContainer.GetInstance<IMediaTranscoder>(),
                AppState.IocContainer.GetInstance<ICropDetector>(),
                AppState.IocContainer.GetInstance<IInterlaceDetector>(),
                AppState.IocContainer.GetInstance<ITranscodeCalculator>(),
                AppState.IocContainer.GetInstance<IFileSystem>(),
                AppState.IocContainer.GetInstance<IDevice>(),
                appManager,
                AppState.IocContainer.GetInstance<IConfigManager<TricycleConfig>>(),
                AppState.IocContainer.GetInstance<IConfigManager<Dictionary<string, JobTemplate>>>(),
                AppState.IocContainer.GetInstance<ILanguageService>(),
                AppState.DefaultDestinationDirectory
            );
            BindingContext = _viewModel;
        }

        /// <summary>
        /// Delegates entirely to the view model, which holds the current page state.
        /// </summary>
        public TranscodeJob GetTranscodeJob() => _viewModel.GetTranscodeJob();
        
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Kept in step with OnDisappearing, which sets it back to false.
            _viewModel.IsPageVisible = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            _viewModel.IsPageVisible = false;
        }
    }
}
