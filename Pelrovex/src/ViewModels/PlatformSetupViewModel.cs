/*
 * Dialog view model over the platform setup model, exposing its manually added and auto-detected
 * platform lists. OK replaces the application-wide ManuallyAddedPlatforms with the model's manual
 * list and closes the window; if that copy throws, an error box with the full exception text is
 * shown and the window still closes.
 */
using Pelrovex.Models;
using Pelrovex.Options;
using Prism.Commands;
using Prism.Mvvm;
using System.Collections.Generic;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Pelrovex.AppContext;
using Pelrovex.Common.Extensions;
using Pelrovex.Interfaces;
using Pelrovex.Properties;

namespace Pelrovex.ViewModels
{
    public class PlatformSetupViewModel : BindableBase, IPlatformSetupViewModel
    {
        public readonly PlatformSetupModel Model;

        public ObservableCollection<OneSPlatform> Platforms => Model.Platforms;
        public ObservableCollection<OneSPlatform> AutoPlatforms => Model.AutoPlatforms;

        public DelegateCommand<ICloseable> OkCmd
        {
            // A new command instance is built on every read of the property.
            get => new DelegateCommand<ICloseable>(SaveAndClose);
        }

        public DelegateCommand<ICloseable> CloseViewCmd { get; }

        public OneSPlatform SelectedPlatform { get; set; }

        public PlatformSetupViewModel(PlatformSetupModel model)
        {
            Model = model;
            CloseViewCmd =
                new DelegateCommand<ICloseable>(closeable => closeable.Close());
        }

        private void SaveAndClose(ICloseable closeable)
        {
            try
            {
                // Clearing first makes the copy a replacement rather than an append, so removals
                // made in the dialog carry over.
                CurrentContext.Application.ManuallyAddedPlatforms.Clear();
                CurrentContext.Application.ManuallyAddedPlatforms.AddRange(Model.Platforms);
            }
            catch (Exception e)
            {
                MessageBox.Show(
                    string.Format(
                        Resources
                            .PlatformSetupViewModel_SaveAndClose_The_list_of_platforms_can_not_be_saved_Please_check_out_error___0_,
                        e.GetFullInfo(true)), Resources.PlatformSetupViewModel_SaveAndClose_Saving_trouble,
                    MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }

            // Closes in both outcomes, after any error box has been dismissed.
            closeable.Close();
        }
    }
}
