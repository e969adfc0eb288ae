/*
 * Lists every genre by name, and actioning a row pushes an artist list for that genre onto the
 * navigation stack. Both row handlers index Data by rowPath.Row, so rows must match the loaded
 * list order.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;

using WelbeBex.Xplat.UI;

using tordaVel.Player.Models;

namespace tordaVel.Player.UI.Controllers {
    public class GenreListController : ListController<Genre> {
        public GenreListController() {
            Title = Strings.GenreListControllerTitle;
        }

        /// <summary>
        /// Genre.GetAll runs on a thread-pool thread, so loading does not block the UI thread.
        /// </summary>
        protected async override Task<List<Genre>> LoadData() {
            return await Task.Run(() => {
                return Genre.GetAll();
            });
        }

        public override void BindRow(RowPath rowPath, IListViewRow row) {
            var genre = Data[rowPath.Row];
            row.TextLabel.Text = genre.Name;
        }

        public override void OnRowActioned(RowPath rowPath) {
            var genre = Data[rowPath.Row];
            var controller = new ArtistListController(genre.GetArtists(), genre);
            // If this controller has no navigation controller, the action does nothing.
            NavigationController?.PushViewController(controller, true);
        }
    }
}
