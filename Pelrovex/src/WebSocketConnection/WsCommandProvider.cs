/*
 * Applies commands that arrive over the web socket to the shared cloud database list in
 * CurrentContext, then asks the view model to rebuild its account database bindings. Commands are
 * dispatched through a table keyed by their runtime type. Update replaces an entry by ID. Create
 * and grant add an entry only when the list does not already contain it. Both delete commands
 * remove an entry by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cysabex.WebSocketCommands.Implementation;
using Pelrovex.DataContracts.Data;
using Pelrovex.Options;
using Pelrovex.ViewModels.Base;
using Pelrovex.AppContext;

namespace Pelrovex.WebSocketConnection;

/// <summary>
/// Провайдер команд обработки веб сокета.
/// </summary>
internal class WsCommandProvider
{
    private readonly BaseViewModel _viewModel;

    /// <summary>
    /// Keys are exact runtime types, so a subclass of a listed command has no entry and is
    /// rejected.
    /// </summary>
    private readonly Dictionary<Type, Action<WebSocketCommand>> _commandProcessors;

    public WsCommandProvider(BaseViewModel viewModel)
    {
        _commandProcessors = new()
        {
            { typeof(DeleteAccessDatabaseCommand), command => DeleteAccessDatabase((DeleteAccessDatabaseCommand)command) },
            { typeof(DeleteDatabaseCommand), command => DeleteDatabase((DeleteDatabaseCommand)command) },
            { typeof(CreateDatabaseCommand), command => CreateDatabase((CreateDatabaseCommand)command) },
            { typeof(GrandAccessDatabaseCommand), command => GrandAccessDatabase((GrandAccessDatabaseCommand)command) },
            { typeof(UpdateDatabaseCommand), command => UpdateDatabase((UpdateDatabaseCommand)command) }
        };
        _viewModel = viewModel;
    }

    /// <summary>
    /// Обработать команду из веб сокета.
    /// </summary>
    /// <param name="command">Команда.</param>
    /// <param name="settings">Глобальные настройки.</param>
    /// <param name="styles">Стили.</param>
    public void ProcessCommand(WebSocketCommand command, GlobalSettings settings, Styles styles)
    {
        // The check runs before the lookup so an unknown command raises InvalidOperationException
        // carrying its type name, not a KeyNotFoundException.
        confirmWebSocketCommandExist();
        _commandProcessors[command.GetType()](command);
        // Rebinding happens only after the handler returns; if the handler throws, the view model
        // is not refreshed.
        _viewModel.BindAccountDatabases(settings, styles);
        return;

        void confirmWebSocketCommandExist()
        {
            if (!_commandProcessors.ContainsKey(command.GetType()))
                throw new InvalidOperationException($"Недопустимая команда {command.GetType()}");
        }
    }

    private void UpdateDatabase(UpdateDatabaseCommand command)
    {
        // Removing by ID first keeps one entry per ID; when no entry has that ID, this works as a
        // plain add.
        DeleteDatabaseFromList(command.AccountDatabase.ID);
        CurrentContext.CloudDatabasesList.Add(command.AccountDatabase);
    }

    private void GrandAccessDatabase(GrandAccessDatabaseCommand command)
    {
        // The inverted Contains result is passed as the condition, so the database is added only
        // when it is not already in the list.
        InsertDatabaseInList(!CurrentContext.CloudDatabasesList.Contains(command.AccountDatabase),
            command.AccountDatabase);
    }

    private void CreateDatabase(CreateDatabaseCommand command)
    {
        InsertDatabaseInList(!CurrentContext.CloudDatabasesList.Contains(command.AccountDatabase),
            command.AccountDatabase);
    }

    private void DeleteDatabase(DeleteDatabaseCommand command)
    {
        DeleteDatabaseFromList(command.AccountDatabaseId);
    }

    private void DeleteAccessDatabase(DeleteAccessDatabaseCommand command)
    {
        DeleteDatabaseFromList(command.AccountDatabaseId);
    }

    private void InsertDatabaseInList(bool condition, AccountDatabasePropertiesDTO accountDatabase)
    {
        if (!condition)
            return;

        CurrentContext.CloudDatabasesList.Add(accountDatabase);
    }

    private void DeleteDatabaseFromList(Guid accountDatabaseId)
    {
        // Only the first entry with a matching ID is removed; an unknown ID leaves the list
        // unchanged.
        var databaseToDeleteProperty =
            CurrentContext.CloudDatabasesList.GetAll()
                .FirstOrDefault(db => db.ID == accountDatabaseId);

        if (databaseToDeleteProperty != null)
        {
            CurrentContext.CloudDatabasesList.Remove(databaseToDeleteProperty);
        }
    }
}
