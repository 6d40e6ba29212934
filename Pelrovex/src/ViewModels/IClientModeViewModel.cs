/*
 * Exposes a Prism command that takes the ICloseable view to close.
 */
using Pelrovex.Interfaces;
using Prism.Commands;

namespace Pelrovex.ViewModels
{
    public interface IClientModeViewModel
    {
        DelegateCommand<ICloseable> CloseViewCmd { get; }
    }
}
