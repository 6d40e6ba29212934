using System;
using System.Collections.Generic;
using Pelrovex.Authorization;
using Pelrovex.Authorization.Tickets;
using Pelrovex.DataContracts.Data;
using Pelrovex.Models;
using Pelrovex.Options;
using Pelrovex.Utils;
using Pelrovex.Common.Enums;
using Pelrovex.ViewModels;
using Microsoft.Extensions.Configuration;

namespace Pelrovex
{
    /// <summary>
    /// Contract for the application instance that CurrentContext holds.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// CreateApp calls this before the instance is assigned to CurrentContext.Application.
        /// </summary>
        void InitializeComponent();
        int Run();

        Link42XmlSettings Settings { get; set; }

        IAuthProvider AuthProvider { get; set; }

        IList<InstalledProduct> Installed1CPlatforms { get; set; }

        /// <summary>
        /// Список платформ 1С, добавленных пользователем вручную.<br/>
        /// Практически повторяет данные в <see cref="Settings"/>
        /// на случай, если <see cref="Settings"/> была сохранена раньше.
        /// </summary>
        IList<OneSPlatform> ManuallyAddedPlatforms { get; }

        /// <summary>
        /// Возвращает список разрядностей обновлений, специфичных для приложения.<br/>
        /// (Типичные значения: x64 для 64разрядных ОС, x86|x64 для 32разрядных ОС;
        ///  x86 для любой ОС)
        /// </summary>
        /// <returns>Список разрядностей обновлений, специфичных для текущей ОС, или null</returns>
        IList<ApplicationBitDepthEnum> ApplicationBitDepth { get; }

        /// <summary>
        /// Возвращает заголовок формы, используемый при простом отображении сообщений.
        /// </summary>
        /// <returns>Строка, содержащая текст заголовка формы.</returns>
        string GetTextLabel();

       

        #region Properties

       /// <summary>
       /// IssuedBy on this ticket is the base address for the impersonation and logout requests.
       /// </summary>
       ITicket Ticket { get; set; }
       /// <summary>
       /// AppMode from these settings is passed to every HttpClientHelper call shown.
       /// </summary>
       GlobalSettings GlobalSettings { get; set; }
       UpdateSettings UpdateSettings { get; set; }
       Styles Styles { get; set; }
       ServiceType ServiceType { get; set; }
       /// <summary>
       /// ClientUserImpersonatorByToken treats a non-null value as already loaded and skips its
       /// autonomous fallback.
       /// </summary>
       IAccountUserImpersonateDataDto ImpersonationData { get; set; }

        IServiceProvider ServiceProvider { get; set; }

        IConfiguration Configuration { get; set; }

        #endregion
    }
}
