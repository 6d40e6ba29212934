/*
 * A mutable holder for the status of a finished update check.
 */
namespace Pelrovex.ViewModels;

public class CheckingForUpdateCompletedArgs
{
    public CheckingForUpdateStatus Status { get; set; }
}
