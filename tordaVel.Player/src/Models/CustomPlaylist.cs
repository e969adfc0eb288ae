/*
 * User-editable playlist whose items are either given at construction or, when none are given,
 * loaded from the database on the first read of Items. That load runs on a thread-pool task while
 * the reading thread blocks on a countdown event. A failure is written to the console and yields
 * an empty list for that read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using tordaVel.Player.Services;

namespace tordaVel.Player.Models
{
    public class CustomPlaylist : DynamicPlaylist
    {
        List<IAudioMedia> items;

        /// <summary>
        /// The base receives null, so its own list starts empty; the items field stays null to mark
        /// that nothing has been loaded yet.
        /// </summary>
        public CustomPlaylist(string key, string name, IEnumerable<IAudioMedia> items) : base(key, name, null)
        {
            this.items = items == null ? null : items.ToList();
        }

        public override MediaSource Source => MediaSource.Custom;

        public override List<IAudioMedia> Items
        {
            get
            {
                if (items == null)
                {
                    // The event is signalled once in the finally block, so Wait returns whether
                    // the load succeeds or throws.
                    var signal = new CountdownEvent(1);
                    Task.Run(async () =>
                    {
                        try
                        {
                            var databaseService = (IDatabaseService)App.ServiceProvider.GetService(typeof(IDatabaseService));
                            var items = await databaseService.GetMediaForPlaylistAsync(this);
                            this.items = items.ToList();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                        finally
                        {
                            signal.Signal();

                        }
                    });

                    signal.Wait();
                }

                // Points the base list at the loaded list, so base members that read Items work on
                // it. When the load failed, items is still null, so the next read tries the
                // database again.
                base.Items = items ?? new List<IAudioMedia>();
                return base.Items;
            }
        }

        public override bool CanEdit => true;
        public override bool CanDelete => true;
        public override bool CanRename => true;
    }
}
