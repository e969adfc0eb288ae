/*
 * Lists every genre and, when one is chosen, loads its songs and opens the filtered-songs screen
 * with them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    public class PlaylistEditAddGenresController : PlaylistEditAddController<Genre>
    {
        public PlaylistEditAddGenresController()
            : base()
        {
            Title = Strings.PlaylistEditAddGenresControllerTitle;
        }

        protected override async Task<List<Genre>> LoadData()
        {
            return await Task.Run(() =>
            {
                // `Genre.GetAll` runs on the thread pool so loading stays off the calling thread.
                return Genre.GetAll();
            });
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            var genre = Data[rowPath.Row];
            row.TextLabel.Text = genre.Name;
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            var genre = Data[rowPath.Row];

            // The genre's songs are queried synchronously on the calling thread before the next
            // screen is pushed.
            var songs = Nito.AsyncEx.AsyncContext.Run(() => Database.GetSongsForGenreAsync(genre)).ToList();
            var viewController = new PlaylistEditAddFilteredSongsController(songs);
            NavigationController.PushViewController(viewController, true);
        }
    }
}
