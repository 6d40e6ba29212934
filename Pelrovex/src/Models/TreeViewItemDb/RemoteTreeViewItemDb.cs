using Pelrovex.Services.AccountDatabaseServices;

namespace Pelrovex.Models.TreeViewItemDb
{
    /// <summary>
    /// База в облаке: своего аккаунта или доступная из другого
    /// </summary>
    public class RemoteTreeViewItemDb : TreeViewItemDb
    {
        public RemoteTreeViewItemDb()
        {
            IsRemoteDb = true;
        }

        public override string GroupTitle => IsAvailableCloudDb ? "Доступные базы" : "Базы аккаунта";

        protected override IAccountDatabaseService GetDatabaseService(IInteractiveModeModel model) => model.RemoteAccountDatabaseService;
    }
}
