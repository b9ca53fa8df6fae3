/*
 * Lists either game names or player names, chosen by the ManageType given at construction, and
 * lets the user add, rename and delete them. Each command is created on first access and runs an
 * async method that branches on manageType, prompts through UserDialogs, calls DataService, and
 * then calls Refresh. Refresh shows a loading dialog, fetches the list for the current type and
 * replaces Items on the main thread. Errors in Refresh are logged, and the dialog is cancelled in
 * its finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using MvvmHelpers;
using Scoreboard.Database;
using Xamarin.Forms;

namespace Scoreboard;

public class ManageViewModel : ViewModelBase
{
    /// <summary>
    /// Set once in the constructor and branched on by every command. A value other than the two
    /// handled cases leaves Items unchanged and makes Add, Edit and Delete do nothing.
    /// </summary>
    ManageType manageType;

    public ManageViewModel(INavigation navigation, ManageType manageType)
        : base(navigation)
    {
        this.manageType = manageType;
    }

    /// <summary>
    /// Typed as object so one bound collection can hold either GameName or PlayerName entries.
    /// </summary>
    public ObservableRangeCollection<object> Items { get; } = new ObservableRangeCollection<object>();

    Command? refreshCommand;
    /// <summary>
    /// Built once and cached in the backing field, so bindings always see the same Command
    /// instance.
    /// </summary>
    public Command RefreshCommand =>
        refreshCommand ??= new Command(async () => await Refresh());

    async Task Refresh()
    {
        IProgressDialog? dialog = null;
        try
        {
            // The dialog is created on the main thread, and the lambda's assignment carries it
            // back to this method.
            await InvokeOnMainThread(() => dialog = UserDialogs.Instance.Loading());

            if (dialog is not null)
            {
                // Failing to show the dialog is logged but not fatal. The dialog is cancelled and
                // nulled so the finally block does not cancel it again, and the refresh goes on.
                try
                {
                    dialog.Title = "Refreshing Config";
                    await dialog.ShowAsync();
                }
                catch (Exception ex)
                {
                    logger.ErrorException(ex.Message, ex);
                    await dialog.CancelAsync();
                    dialog = null;
                }
            }

            // Only one of these is filled, according to manageType. The other stays null and tells
            // the UI update which list to load.
            IEnumerable<GameName>? games = null;
            IEnumerable<PlayerName>? players = null;

            switch (manageType)
            {
                case ManageType.GameNames:
                    games = await DataService.GetGameNames();
                    break;
                case ManageType.PlayerNames:
                    players = await DataService.GetPlayerNames();
                    break;
            }

            // Items is bound to the UI, so it is replaced on the main thread. If the fetch throws,
            // this step is skipped and the old items stay.
            await InvokeOnMainThread(() =>
            {
                if (games is not null)
                {
                    Items.Clear();
                    Items.AddRange(games);
                    return;
                }

                if (players is not null)
                {
                    Items.Clear();
                    Items.AddRange(players);
                }
            });
        }
        catch (Exception ex)
        {
            logger.ErrorException(ex.Message, ex);
        }
        finally
        {
            // Runs on success and failure alike, so the loading indicator is dismissed even when
            // the data call throws.
            if (dialog is not null)
            {
                await dialog.CancelAsync();
            }
        }
    }

    Command<object>? editCommand;
    public Command<object> EditCommand =>
        editCommand ??= new Command<object>(async arg => await Edit(arg));

    /// <summary>
    /// arg is the item from the bound list. An argument whose type does not match the current
    /// manageType is ignored.
    /// </summary>
    async Task Edit(object arg)
    {
        switch (manageType)
        {
            case ManageType.GameNames:
                if (arg is GameName game)
                {
                    // The prompt is prefilled with the current name, so the user edits it rather
                    // than retyping it.
                    var name = await UserDialogs.Instance.PromptAsync(
                        "Enter the new name for this game.",
                        "Update Name",
                        "Save",
                        "Cancel",
                        game.Name,
                        InputType.Default);

                    // Cancelled, empty or whitespace-only input changes nothing. Otherwise the
                    // text is trimmed, e.g. "  Chess " becomes "Chess", saved, and the list is
                    // reloaded.
                    if (name.Ok && !string.IsNullOrWhiteSpace(name.Value))
                    {
                        // The in-memory object gets the new name before the save call.
                        game.Name = name.Value.Trim();
                        await DataService.UpdateGameName(game);
                        await Refresh();
                    }
                }
                break;
            case ManageType.PlayerNames:
                if (arg is PlayerName player)
                {
                    var name = await UserDialogs.Instance.PromptAsync(
                        "Enter the new name for this player.",
                        "Update Name",
                        "Save",
                        "Cancel",
                        player.Name,
                        InputType.Default);

                    if (name.Ok && !string.IsNullOrWhiteSpace(name.Value))
                    {
                        player.Name = name.Value.Trim();
                        await DataService.UpdatePlayer(player);
                        await Refresh();
                    }
                }
                break;
        }
    }

    Command? addCommand;
    public Command AddCommand =>
        addCommand ??= new Command(async () => await Add());

    /// <summary>
    /// Both prompts start empty and accept only non-blank input, which is trimmed before saving.
    /// </summary>
    async Task Add()
    {
        switch (manageType)
        {
            case ManageType.GameNames:
                var gameName = await UserDialogs.Instance.PromptAsync(
                    "Enter a name for the new game.",
                    "New Game",
                    "Save",
                    "Cancel",
                    string.Empty,
                    InputType.Default);

                if (gameName.Ok && !string.IsNullOrWhiteSpace(gameName.Value))
                {
                    await DataService.AddGameName(gameName.Value.Trim());
                    await Refresh();
                }
                break;
            case ManageType.PlayerNames:
                var playerName = await UserDialogs.Instance.PromptAsync(
                    "Enter a name for the new Player.",
                    "New Game",
                    "Save",
                    "Cancel",
                    string.Empty,
                    InputType.Default);

                if (playerName.Ok && !string.IsNullOrWhiteSpace(playerName.Value))
                {
                    // AddPlayers takes a sequence of names, so the single name is wrapped in a
                    // one-element array.
                    await DataService.AddPlayers(new[] { playerName.Value.Trim() });
                    await Refresh();
                }
                break;
        }
    }

    Command<object>? deleteCommand;
    public Command<object> DeleteCommand =>
        deleteCommand ??= new Command<object>(async arg => await Delete(arg));

    /// <summary>
    /// Asks for confirmation first; only a confirmed answer removes the entity and reloads the
    /// list. An argument of the wrong type for manageType is ignored.
    /// </summary>
    async Task Delete(object arg)
    {
        switch (manageType)
        {
            case ManageType.GameNames:
                if (arg is GameName game)
                {
                    var delete = await UserDialogs.Instance.ConfirmAsync(
                        "Are you sure you want to delete this game?",
                        "Delete Name?",
                        "Yes, Delete",
                        "Cancel");

                    if (delete)
                    {
                        await DataService.RemoveGameName(game);
                        await Refresh();
                    }
                }
                break;
            case ManageType.PlayerNames:
                if (arg is PlayerName player)
                {
                    var delete = await UserDialogs.Instance.ConfirmAsync(
                        "Are you sure you want to delete this player's name?",
                        "Delete Name?",
                        "Yes, Delete",
                        "Cancel");

                    if (delete)
                    {
                        // The list is reloaded from DataService afterwards rather than the item
                        // being removed from Items directly.
                        await DataService.RemovePlayer(player);
                        await Refresh();
                    }
                }
                break;
        }
    }
}
