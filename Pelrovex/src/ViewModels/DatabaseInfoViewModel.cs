using System;
using Pelrovex.DataContracts.Data;
using Prism.Mvvm;

namespace Pelrovex.ViewModels
{
    /// <summary>
    /// Модель представления иформации о базе
    /// </summary>
    public class DatabaseInfoViewModel : BindableBase, IDatabaseInfoViewModel
    {
        /// <summary>
        /// Holds the data only; each property reads it on every call, so values follow the data
        /// object rather than a copy.
        /// </summary>
        private readonly IAccountDatabasePropertiesDTO _model;
        /// <summary>
        /// Имя базы
        /// </summary>
        public string Name
        {
            get => _model.Caption;
        }

        /// <summary>
        /// Путь к базе
        /// </summary>
        public string Path
        {
            // File databases use the stored file path, while server databases are shown as a
            // "Srvr=...;Ref=..." string built from the server and database names, for example
            // Srvr=host;Ref=base.
            get => _model.IsFile ?
                _model.FilePath :
                $"Srvr={_model.ServerName};Ref={_model.DbName}";
        }
        /// <summary>
        /// Идентификатор базы данных
        /// </summary>
        public Guid IdDb
        {
            get => _model.ID;
        }
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Информация о базе</param>
        public DatabaseInfoViewModel(IAccountDatabasePropertiesDTO model)
        {
            _model = model;
        }
    }
}
