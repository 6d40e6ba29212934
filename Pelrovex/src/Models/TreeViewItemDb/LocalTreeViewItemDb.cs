using Pelrovex.Services.AccountDatabaseServices;

namespace Pelrovex.Models.TreeViewItemDb
{
    /// <summary>
    /// Локальная база, зарегистрированная в 1С на этом компьютере
    /// </summary>
    public class LocalTreeViewItemDb : TreeViewItemDb
    {
        public override string GroupTitle => "Локальные базы";

        protected override IAccountDatabaseService GetDatabaseService(IInteractiveModeModel model) => model.LocalAccountDatabaseService;
    }
}
