/*
 * Builds the settings screen as a form-style table and wires each cell to a command that saves
 * preferences, opens a manage page, opens a browser, or buys or restores the ad-removal product.
 * The two switch cells and the purchase cell are kept in fields while the table is built, so the
 * Save toolbar item and both billing commands can read or update them later. Purchase and restore
 * share one busy flag, so only one store session runs at a time. Each billing flow checks
 * connectivity, connects to the store, records the result in Settings.Current.IAPAdRemoval and
 * disconnects in a finally block.
 */
using Plugin.InAppBilling;
using Plugin.InAppBilling.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Scoreboard
{
	public class SettingsPage : ContentPage
	{
        /// <summary>
        /// Assigned inline inside the table initializer; the Save toolbar command reads their On
        /// values, so they must exist before Save can run.
        /// </summary>
        SwitchCell saveGames, savePlayers;
        /// <summary>
        /// Kept so the purchase and restore flows, and the constructor, can change its Detail text
        /// to the thank-you message once ad removal is owned.
        /// </summary>
        TextCell purchase;
        Command<string> removeAdsCommand;
        /// <summary>
        /// Shared guard for both the purchase and restore flows; while one is running, a second tap
        /// on either cell returns at once.
        /// </summary>
        bool busy = false;
        Command restorePurchasesCommand;
        /// <summary>
        /// Passed as the purchase cell's CommandParameter and also compared against each restored
        /// purchase's ProductId, so both flows refer to the same product.
        /// </summary>
        string productId = "scoreboardads";
        Command<string> goToManageCommand;
        /// <summary>
        /// When removeAds is true and ad removal is not yet owned, the page starts the purchase
        /// flow as soon as it is built.
        /// </summary>
        public SettingsPage (bool removeAds=false)
        {
            // The switches do not write to settings themselves; their values reach
            // Settings.Current only through this command, so leaving the page any other way
            // discards switch changes.
            ToolbarItems.Add(new ToolbarItem
            {
                Text = "Save",
                Command = new Command(async () =>
                {
                    Settings.Current.AutoSaveGames = saveGames.On;
                    Settings.Current.AutoSavePlayers = savePlayers.On;
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Settings have been saved!", "Saved", "OK");
                    await Navigation.PopAsync();
                })
            });

            Title = "Settings";
            // Shared text colour applied to every tappable cell.
            var purple = Color.FromHex("738182");
            var tableView = new TableView
            {   
                Intent = TableIntent.Form,
                Root = new TableRoot(Title)
                       {
                           new TableSection("Manage Favorites")
                           {
                               // Command properties like GoToManageCommand are read while the
                               // initializer runs; their lazy getters create the command on first
                               // access, so the cells get a usable instance here.
                               new TextCell
                               {
                                   Text = "Manage Game Names",                                   
                                   TextColor = purple,
                                   Command = GoToManageCommand,
                                   CommandParameter = "game"
                               },
                               new TextCell
                               {
                                   Text = "Manage Player Names", 
                                   TextColor = purple,
                                   Command = GoToManageCommand,
                                   CommandParameter = "player"
                               },
                               (saveGames = new SwitchCell
                               { 
                                   Text = "Auto Add New Game Names", 
                                   On = Settings.Current.AutoSaveGames
                               }),
                               (savePlayers = new SwitchCell
                               { 
                                   Text = "Auto Add New Players", 
                                   On = Settings.Current.AutoSavePlayers
                               }),
                           },
                           new TableSection("Scoreboard Upgrades")
                            {
                                (purchase = new TextCell
                                {
                                    Text = "Remove Ads",
                                    Detail = "1 Price, Remove Ads Forever",
                                    TextColor = purple,
                                    Command = RemoveAdsCommand,
                                    CommandParameter = productId
                                }),
                                new TextCell
                                {
                                    Text = "Restore Purchases",
                                    Detail = "Re-installed? Refresh purchase status.",
                                     TextColor = purple,
                                    Command = RestorePurchasesCommand,
                                },
                            },
                           
                           new TableSection("About Scoreboard")
                           {
                               new TextCell
                               {
                                   // Tapping this cell picks a store review address by platform
                                   // and opens it in the system browser rather than the in-app
                                   // Safari view.
                                   Text = "Rate Scoreboard <3", Detail = "Scoreboard will never prompt for ratings",
                                    TextColor = purple,
                                   Command = new Command(async () =>
                                   {
                                       string platformUrl = string.Empty;
                                       // Only Android and iOS get an address.
                                       if (Device.OS == TargetPlatform.Android)
                                           platformUrl = "https://play.google.com/store/apps/details?id=com.refractored.scoreboard";
                                       else if (Device.OS == TargetPlatform.iOS)
                                           platformUrl = "itms-apps://itunes.apple.com/WebObjects/MZStore.woa/wa/viewContentsUserReviews?id=YOUR_APP_STORE_ID&onlyLatestVersion=true&pageNumber=0&sortOrdering=1&type=Purple+Software";
                                       // BrowserOptions with UseSafariWebViewController = false
                                       // makes iOS hand the address to the external handler, which
                                       // the itms-apps scheme needs.
                                       await Plugin.Share.CrossShare.Current.OpenBrowser(platformUrl, new Plugin.Share.Abstractions.BrowserOptions
                                       {
                                           UseSafariWebViewController = false
                                       });
                                   })
                               },
                               new TextCell
                               {
                                   Text = "Created by", 
                                   TextColor = purple,
                                   Detail = "Sam Carver",
                                   Command = GoToSiteCommandExt, 
                                   CommandParameter = "http://profile.example/samcarver"
                               },
                               new TextCell
                               {
                                   Text = $"Version {Plugin.VersionTracking.CrossVersionTracking.Current.CurrentVersion}", 
                                   TextColor = purple,
                                   Detail = $"Copyright {DateTime.Now.Year} Refractored LLC", 
                                   Command = GoToSiteCommandExt, CommandParameter = "http://company.example"
                               },
                               new TextCell
                               {
                                   Text = "Created with", 
                                   Detail = "C# and Xamarin", 
                                   TextColor = purple,
                                   Command = GoToSiteCommandExt, CommandParameter = "http://xamarin.com"
                               },
                               new TextCell
                               {
                                   Text = "Support Forum",
                                   TextColor = purple,
                                   Command = GoToSiteCommandExt,
                                   CommandParameter = "https://forum.example/scoreboard"
                               },
                           },
                           new TableSection("Technology Use")
                           {
                               new TextCell
                               {
                                    // Each cell in this section opens its project page through
                                    // GoToSiteCommandExt, which also logs the address to
                                    // analytics.
                                    Text = "Xamarin.Forms", 
                                    TextColor = purple,
                                    Detail = "By: Xamarin",
                                    Command = GoToSiteCommandExt, 
                                    CommandParameter = "http://xamarin.com/forms"
                               },
                               new TextCell 
                               {
                                   Text = "User Dialogs",
                                   TextColor = purple,
                                    Detail = "By: R. Hollis",
                                    Command = GoToSiteCommandExt, 
                                    CommandParameter = "https://github.com/aritchie/userdialogs"
                               },
							   new TextCell
							   {
								   Text = "Settings Plugin for Xamarin",
								   TextColor = purple,
								   Detail = "By: Sam Carver",
								   Command = GoToSiteCommandExt,
								   CommandParameter = "https://github.com/jameslanlerio/SettingsPlugin"
							   },
							   new TextCell
							   {
								   Text = "Share Plugin for Xamarin",
								   TextColor = purple,
								   Detail = "By: Sam Carver",
								   Command = GoToSiteCommandExt,
								   CommandParameter = "https://github.com/jguertl/SharePlugin"
							   },
                               new TextCell
                               {
                                    Text = "Xamarin.Forms CommunityToolkit", 
                                     TextColor = purple,
                                    Detail = "By: FormsCommunityToolkit",
                                    Command = GoToSiteCommandExt,
                                    CommandParameter = "https://github.com/FormsCommunityToolkit"
                               },
                               new TextCell
                               {
                                    Text = "SQLite-net PCL",
                                    TextColor = purple,
                                    Detail = "By: Dana Whitfield",
                                    Command = GoToSiteCommandExt,
                                    CommandParameter = "https://github.com/praeclarum/sqlite-net"                                    
                               },
                               
                           }
                       }
            };

            // The table must be assigned before the checks below, because they touch the purchase
            // cell, which the initializer created.
            Content = tableView;

            // Runs after the table is built so the purchase field is set. If ad removal is already
            // owned, only the label changes; otherwise removeAds triggers the purchase. Execute
            // starts the async command without awaiting it, so the constructor returns while the
            // store flow continues.
            if(Settings.Current.IAPAdRemoval)
            {
                purchase.Detail = "Purchased! Thanks! You are Awesome.";
            }
            else if(removeAds)
            {
                RemoveAdsCommand.Execute(productId);
            }
        }

        protected override void OnDisappearing()
        {
            
            base.OnDisappearing();
        }

        /// <summary>
        /// Created lazily on first access and then reused, so every cell and the constructor share
        /// the same command instance.
        /// </summary>
        public Command<string> RemoveAdsCommand => removeAdsCommand ?? (removeAdsCommand  = new Command<string>(async pid => {
            await ExecuteRemoveAdsCommand(pid);
        }));

        /// <summary>
        /// The productId parameter hides the field of the same name; the value used is the command
        /// parameter, which the purchase cell sets to that field's value.
        /// </summary>
        async Task ExecuteRemoveAdsCommand(string productId) {

            // Returns without a message while another purchase or restore is in progress.
            if (busy)
                return;

            // An already owned product is not bought again; the command silently does nothing.
            if (Settings.Current.IAPAdRemoval)
                return;

            // Checked before busy is set, so the offline alert path leaves the flag false and the
            // user can retry.
            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("You seem to be offline, check your internet connectivity and try again.", "Offline", "OK");
                return;
            }

            busy = true;

            try
            {

                Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("Purchase-Started");
                var billing = CrossInAppBilling.Current;
                // A failed connect leads to the return below, which still passes through finally,
                // disconnecting and clearing busy.
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    //we are offline or can't connect, don't try to purchase
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Unable to connect go app store, check your internet connectivity and try again.", "Unable to Connect", "OK");
                    return;
                }

                //try to purchase item
                var purchase = await CrossInAppBilling.Current.PurchaseAsync(productId, ItemType.InAppPurchase, "refractoredscoreboard",Xamarin.Forms.DependencyService.Get<IInAppBillingVerifyPurchase>());
                // A null result is treated as "not bought" and clears the ad-removal flag; no
                // alert is shown.
                if (purchase == null)
                {
                    Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("Purchased-Not-Purchased");
                    Settings.Current.IAPAdRemoval = false;
                    return;
                }
                else
                {
                    Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("Purchased-Purchased");
                    Settings.Current.IAPAdRemoval = true;
                    // this.purchase names the cell field; the local variable named purchase holds
                    // the billing result.
                    this.purchase.Detail = "Purchased! Thanks! You are Awesome.";
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Whoa! Thank you so much supporting Scoreboard and independent development. <3", "Thank you!", "OK");
                }
            }
            catch (Exception ex)
            {
                // Any failure during connect, purchase or the thank-you alert is reported in the
                // background and its message shown to the user.
                Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(ex);
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync($"Looks like something has gone wrong, please try again. Code: {ex.Message}", "Uh Oh!", "OK");                
            }
            finally
            {
                // Runs on every path after busy was set, including the early return and
                // exceptions, so the store connection is closed and the flag reset.
                await CrossInAppBilling.Current.DisconnectAsync();
                this.busy = false;
            }
        }

        /// <summary>
        /// Lazily created like the other commands and bound to the restore cell.
        /// </summary>
        public Command RestorePurchasesCommand => restorePurchasesCommand ??
                  (restorePurchasesCommand = new Command(async () => {
                      await ExecuteRestorePurchasesCommand();
                  }));

        /// <summary>
        /// Uses the same busy flag and connectivity check as the purchase flow, then asks the store
        /// for owned in-app items and sets the ad-removal flag from whether the product is among
        /// them.
        /// </summary>
        async Task ExecuteRestorePurchasesCommand()
        {
            if (busy)
                return;

            if (!Plugin.Connectivity.CrossConnectivity.Current.IsConnected)
            {
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("You seem to be offline, check your internet connectivity and try again.", "Offline", "OK");
                return;
            }

            busy = true;

            try
            {
                Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("Restore-Started");

                var billing = CrossInAppBilling.Current;
                var connected = await billing.ConnectAsync();
                if (!connected)
                {
                    //we are offline or can't connect, don't try to purchase
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Unable to connect go app store, check your internet connectivity and try again.", "Unable to Connect", "OK");
                    return;
                }

                // Purchases are fetched with the platform's verification service from the
                // dependency service, the same one passed when buying.
                IEnumerable<InAppBillingPurchase> purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.InAppPurchase, Xamarin.Forms.DependencyService.Get<IInAppBillingVerifyPurchase>());
                // A null list makes the ?? fall back to false, so it is handled like a list
                // without the product. Example: purchases holding only other product ids gives Any
                // == false and takes the not-found branch.
                if (purchases?.Any(p => p.ProductId == productId) ?? false)
                {
                    Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("Restore-Purchased");
                    Settings.Current.IAPAdRemoval = true;
                    this.purchase.Detail = "Purchased! Thanks! You are Awesome.";
                }
                else
                {
                    Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("Restore-NotPurchased");
                    // Restore overwrites the stored flag either way, so a restore that finds no
                    // matching purchase turns ad removal off even if it was on before.
                    Settings.Current.IAPAdRemoval = false;
                    //no purchases found
                    await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Looks like we couldn't find your previous purchase. Tap on the Purchase button to attempt to purchase or restore the removal of ads.", "Hmmmm!", "OK");
                }
            }
            catch (Exception ex)
            {
                // Errors are reported and shown the same way as in the purchase flow, with the
                // exception message appended to the alert.
                Mindscape.Raygun4Net.RaygunClient.Current.SendInBackground(ex);
                //Something bad has occurred, alert user
                await Acr.UserDialogs.UserDialogs.Instance.AlertAsync($"Looks like something has gone wrong, please try again or tap on the Purchase button to attempt to restore this specific purchase.  Code: {ex.Message}", "Uh Oh!", "OK");                
            }
            finally{
                // Unlike the purchase flow, busy is cleared before the disconnect is awaited.
                this.busy = false;
                await CrossInAppBilling.Current.DisconnectAsync();
            }
        }

        /// <summary>
        /// Shared by both manage cells; the parameter tells which list to open.
        /// </summary>
        public Command<string> GoToManageCommand => goToManageCommand ?? (goToManageCommand = new Command<string>(async (a) => await ExecuteGoToManageCommand(a)));

        async Task ExecuteGoToManageCommand(string type) {
            // Only the exact string "game" opens game names; any other value, including null,
            // opens player names.
            await Navigation.PushAsync(new ManagePage(type == "game" ? ManageType.GameNames : ManageType.PlayerNames));
        }

        Command<string> goToSiteCommandExt;
        /// <summary>
        /// Built on a synchronous method, so the command runs ExecuteGoToSiteExtCommand directly on
        /// each tap.
        /// </summary>
        public Command<string> GoToSiteCommandExt => goToSiteCommandExt ?? (goToSiteCommandExt = new Command<string>(ExecuteGoToSiteExtCommand));
        void ExecuteGoToSiteExtCommand(string site)
        {
            // Each opening is logged with the address as the "site" property.
            Microsoft.Azure.Mobile.Analytics.Analytics.TrackEvent("OpenBrowser", new Dictionary<string, string>() { { "site", site } });
            // The task returned by OpenBrowser is not awaited, so the method returns before the
            // browser opens and errors from it do not reach this method.
            Plugin.Share.CrossShare.Current.OpenBrowser(site);
        }

    }
}
