namespace Pelrovex.Models.TreeViewItemDb
{
    /// <summary>
    /// База в облаке, показанная в клиентском режиме
    /// </summary>
    public class RemoteClientModeTreeViewItemDb : RemoteTreeViewItemDb
    {
    }
}
