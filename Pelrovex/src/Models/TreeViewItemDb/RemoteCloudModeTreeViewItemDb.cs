namespace Pelrovex.Models.TreeViewItemDb
{
    /// <summary>
    /// База в облаке, показанная в режиме Enterprise
    /// </summary>
    public class RemoteCloudModeTreeViewItemDb : RemoteTreeViewItemDb
    {
    }
}
