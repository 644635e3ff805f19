/*
 * Listens for network changes and starts a data sync when the server becomes reachable again. The
 * static _status field holds the last seen reachability, so only changes count and only a change
 * from unreachable to reachable starts a sync. The sync runs on a new thread. Toasts are posted to
 * the application's synchronization context.
 */
using System;
using Android.Content;
using NordeRex.Core.Shared.DAL;
using NordeRex.Core.Shared.DAL.Model;
using Android.Widget;
using System.Threading;
using NordeRex.Core.Shared.Language;

namespace NordeRex.Android.Receivers
{
    class NetworkChangeReceiver : BroadcastReceiver
    {
        /// <summary>
        /// Static, so all receiver instances share it; it starts as true, so the first sync needs a
        /// drop and then a return of reachability.
        /// </summary>
        private static bool _status = true;

        public override void OnReceive(Context context, Intent intent)
        {
            var status = Reachability.IsNordeRexReachable();

            // E.g. true then false only records the drop; false then true records it and starts a
            // sync.
            if (_status != status)
            {
                _status = status;

                if (status)
                {
                    new System.Threading.Thread(new System.Threading.ThreadStart(() =>
                        {
                            if (!SynchronizeTask())
                            {
                                global::Android.App.Application.SynchronizationContext.Post(_ => Toast.MakeText(global::Android.App.Application.Context, LanguageHelper.SharedHelper.GetText("SyncError"), ToastLength.Short).Show(), null);
                            }
                        })).Start();
                }
            }
        }

        /// <summary>
        /// Returns true only when SynchronizeData returns true. Returns false when the server is
        /// unreachable by now, when SynchronizeData returns anything else, or when it throws, since
        /// the exception is swallowed.
        /// </summary>
        private bool SynchronizeTask()
        {
            var settings = Settings.GetSettings();

            if (!Reachability.IsNordeRexReachable())
            {
                return false;
            }

            global::Android.App.Application.SynchronizationContext.Post(_ => Toast.MakeText(global::Android.App.Application.Context, LanguageHelper.SharedHelper.GetText("SynchronizesData"), ToastLength.Short).Show(), null);

            try
            {
                if (EntityManager.Instance.SynchronizeData(settings, true) == true)
                {                  
                    return true;
                }
            }
            catch (Exception)
            {
            }

            return false;
        }
    }
}
