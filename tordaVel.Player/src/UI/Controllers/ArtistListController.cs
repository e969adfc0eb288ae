/*
 * Lists artists by name, either the list it is given or the artists of every downloaded song.
 * Actioning an artist pushes an AlbumListController with that artist's albums and passes on the
 * genre it was given.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using tordaVel.Player.Models;
using WelbeBex.Xplat.UI;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// All the artists of the library, or those of a genre; an artist opens their albums.
    /// </summary>
    public class ArtistListController : ListController<Artist>
    {
        readonly List<Artist> artists;
        readonly Genre genre;

        public ArtistListController(List<Artist> artists, Genre genre)
        {
            this.artists = artists;
            this.genre = genre;
            // With a genre, the genre's name is the title; with a null genre, the title falls back
            // to the menu text.
            Title = genre?.Name ?? Strings.MenuArtists;
        }

        public override bool IsSearchable => true;

        protected override async Task<List<Artist>> LoadData()
        {
            // A given list is returned unchanged and unsorted. Otherwise blank names are dropped,
            // and Distinct compares names case-sensitively while OrderBy ignores case, so "abba"
            // and "ABBA" would both appear, next to each other.
            return artists ?? (await Database.GetAllDownloadedSongsAsync())
                .Select(song => song.Artist)
                .Where(name => !string.IsNullOrWhiteSpace(name))
                .Distinct()
                .OrderBy(name => name, System.StringComparer.OrdinalIgnoreCase)
                .Select(name => new Artist(name))
                .ToList();
        }

        public override void BindRow(RowPath rowPath, IListViewRow row)
        {
            row.TextLabel.Text = Data[rowPath.Row].Name;
        }

        public override void OnRowActioned(RowPath rowPath)
        {
            var artist = Data[rowPath.Row];
            var controller = new AlbumListController(artist.Name, Album.GetForArtist(artist), genre);
            NavigationController?.PushViewController(controller, true);
        }
    }
}
