using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Pelrovex.Validations.Base
{
    public static class ValidationExtensions
    {
        /// <summary>
        /// Проверяет объект по его атрибутам DataAnnotations
        /// </summary>
        /// <returns>Нарушенные правила; пусто, если объект корректен</returns>
        public static IEnumerable<ValidationResult> TryValidate(this object model)
        {
            var results = new List<ValidationResult>();
            Validator.TryValidateObject(model, new ValidationContext(model), results, true);
            return results;
        }
    }
}
