using Pelrovex.DataContracts.Data;
using Pelrovex.Common.Enums;

namespace Pelrovex.Models
{
    /// <summary>
    /// IsAutonomousUser has no setter, so it is read-only here.
    /// </summary>
    public interface IAccountUserImpersonation
    {
        /// <summary>
        /// Данные пользователя облака в данном аккаунте.
        /// </summary>
        IAccountUserPropertiesDTO AccountUser { get; set; }

        /// <summary>
        /// Имя и фамилия пользователя.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Текущий баланс пользователя.
        /// </summary>
        double Balance { get; set; }

        /// <summary>
        /// Валюта. В текущей версии программы отображаться не будет.
        /// </summary>
        string Currency { get; set; }

        /// <summary>
        /// Является ли данный пользователь имеющим в своем кабинете только локальные базы.
        /// В таком случае к нему придет ничего не умеющий аккаунт с именем Autonomous.
        /// </summary>
        bool IsAutonomousUser { get; }

        /// <summary>
        /// Группы, в которых состоит данный пользователь.
        /// </summary>
        AccountUserGroup[] Groups { get; set; }

        /// <summary>
        /// Сегмент сервиса, в котором состоит пользователь
        /// </summary>
        public CloudServicesSegmentDTO Segment { get; set; }

        /// <summary>
        /// Получить информацию о пользователе облака в строке(например, для сохранения в лог)
        /// </summary>
        /// <returns>Строка с данными о пользователе и его аккаунте</returns>
        string GetDebugInfo();
    }
}
