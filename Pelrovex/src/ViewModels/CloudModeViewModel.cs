/*
 * Adds a launch-type check to the base check before an enterprise item may start. The base check
 * runs first. Items whose launch type is in the allowed set pass at once. Otherwise the user is
 * asked whether to change the launch method; on Yes, settings open and the launch type is checked
 * again.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Pelrovex.Authorization.Impersonation;
using Pelrovex.Common.Enums;
using Pelrovex.Models;
using Pelrovex.Options;
using Pelrovex.Properties;
using Pelrovex.Proxy.Notification;
using Pelrovex.Utils;
using Pelrovex.ViewModels.Base;
using Microsoft.Extensions.Options;
using Prism.Commands;

namespace Pelrovex.ViewModels
{
    public class CloudModeViewModel : BaseViewModel, ICloudModeViewModel
    {
        /// <summary>
        /// Static and shared by every instance; any launch type outside these five triggers the
        /// prompt below.
        /// </summary>
        private static readonly HashSet<LaunchType> ValidLaunchTypes = new HashSet<LaunchType>
        {
            LaunchType.Remote,
            LaunchType.RemoteServiceVersion83,
            LaunchType.RemoteServiceVersion82,
            LaunchType.WebClient,
            LaunchType.ServerFile
        };

        public DelegateCommand OpenBillingAccountsPageCmd { get; set; }

        public CloudModeViewModel(ICloudModeModel model, IOptions<ServiceType> serviceType, IUserImpersonator userImpersonator,
        IOptions<GlobalSettings> options, IOptions<Styles> styles)
            : base(model, userImpersonator, options, serviceType, styles)
        {
            OpenBillingAccountsPageCmd = new DelegateCommand(() => Model.OpenBillingAccountsPageAction(serviceType.Value));
        }

        protected override bool CanEnterpriseBeStarted()
        {
            if (!base.CanEnterpriseBeStarted())
            {
                return false;
            }

            var launchType = SelectedItem.ObjectModel.GetLaunchType();
            if (ValidLaunchTypes.Contains(launchType))
            {
                return true;
            }

            // Any answer other than Yes refuses the start without opening settings.
            if (MessageBoxNotification.ShowQueryMessageBox(Resources.BaseViewModel_CanEnterpriseBeStarted_Invalid_way_to_run_please_select_another) != MessageBoxResult.Yes)
            {
                return false;
            }

            // The launch type is read again after settings close, since the user may have changed
            // it; if it is still not allowed, the start is refused without asking again.
            SettingsAction();
            return ValidLaunchTypes.Contains(SelectedItem.ObjectModel.GetLaunchType());
        }
    }
}
