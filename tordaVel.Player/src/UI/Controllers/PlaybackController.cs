/*
 * Builds and runs the now-playing screen. ViewDidLoadShared creates the cross-platform views and
 * wires their handlers. ViewDidLoadNative then places the WPF side of those same fields into
 * nested grids, so it depends on the fields the shared step creates. PlaybackEngine.Instance
 * events for start, pause, media change, position and timeblock start/end drive the labels,
 * buttons and artwork, and most handlers route their view work through Async.DoOnMain. Artwork
 * loads run as background tasks that share one CancellationTokenSource field. A flyout for the
 * compressor is built the first time it is opened, and a scheduled timeblock switches on a kiosk
 * mode that locks navigation until the block ends or a rapid tap sequence on the overlay leaves
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using tordaVel.Player.Audio;
using tordaVel.Player.Models;
using tordaVel.Player.Services;
using tordaVel.Player.UI.Views;
using WelbeBex.Xplat;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;
using ComboBox = System.Windows.Controls.ComboBox;
using MenuItem = System.Windows.Controls.MenuItem;
using Label = tordaVel.Player.UI.Views.Label;
using ToggleSwitch = tordaVel.Player.UI.Views.ToggleSwitch;
using Flyout = MahApps.Metro.Controls.Flyout;
using ToggleButton = System.Windows.Controls.Primitives.ToggleButton;
using RadioButton = System.Windows.Controls.RadioButton;
using RoutedEventArgs = System.Windows.RoutedEventArgs;
using Image = WelbeBex.Xplat.UI.Image;
using Alert = WelbeBex.Xplat.UI.Alert;
using Button = System.Windows.Controls.Button;
using DateTimeOffset = System.DateTimeOffset;
using DependencyProperty = System.Windows.DependencyProperty;
using Grid = System.Windows.Controls.Grid;
using Path = System.Windows.Shapes.Path;
using Rect = System.Windows.Rect;
using TextBox = System.Windows.Controls.TextBox;
using TimeSpan = System.TimeSpan;

namespace tordaVel.Player.UI.Controllers
{
    /// <summary>
    /// One instance per playback screen. Every view field is per instance except
    /// ArtistTitleAlbumLayout, which is static and shared by every instance in the process.
    /// </summary>
    public class PlaybackController : ViewController
    {
        #region Class-Wide Shared Static Properties - - - - - - - - - -

        /// <summary>
        /// Holds the StackPanel named "ArtistTitleAlbum" in the current main window.
        /// ViewDidLoadNative compares it by reference, so the ticker labels are added only by the
        /// first load that sees a given panel.
        /// </summary>
        public static StackPanel ArtistTitleAlbumLayout = null;

        /// <summary>
        /// Built once per process and shared by every instance. Each highlighted variant is a tint
        /// of its base icon, so both states keep the same glyph and the same 40-point size used by
        /// the bottom-bar play/pause button.
        /// </summary>
        private static readonly Image playImage = ViewController.Icon.Image("play", 40f, BrandColour.DarkGrey),
                                      playImageHighlighted = playImage.TintedImage(BrandColour.Pink),
                                      pauseImage = ViewController.Icon.Image("pause", 40f, BrandColour.DarkGrey),
                                      pauseImageHighlighted = pauseImage.TintedImage(BrandColour.Pink);

        /// <summary>
        /// 150-point icons for the overlay button drawn over the cover art, in blue at 0.95 alpha.
        /// </summary>
        private static readonly Image playImageLarge = ViewController.Icon.Image("play", 150f, BrandColour.Blue.WithAlpha(0.95)),
                                      pauseImageLarge = ViewController.Icon.Image("pause", 150f, BrandColour.Blue.WithAlpha(0.95));

        /// <summary>
        /// The blue variants mark the enabled state. The handlers assign them to Image when the
        /// option is on, not to HighlightedImage, so they show the setting rather than a press.
        /// </summary>
        private static readonly Image repeatImage = ViewController.Icon.Image("repeat-alt", 20f, BrandColour.LightGrey),
                                      repeatImageHighlighted = repeatImage.TintedImage(BrandColour.Blue),
                                      shuffleImage = ViewController.Icon.Image("random", 20f, BrandColour.LightGrey),
                                      shuffleImageHighlighted = shuffleImage.TintedImage(BrandColour.Blue),
                                      favouriteImage = ViewController.Icon.Image("star", 16f, BrandColour.LightGrey),
                                      favouriteImageHighlighted = favouriteImage.TintedImage(BrandColour.Blue);

        /// <summary>
        /// Switched together with the star icon in OnMediaChanged and OnFavouriteButtonActioned, so
        /// the text and the icon always show the same favourite state.
        /// </summary>
        private static readonly Colour favouriteTextColour = BrandColour.LightGrey,
                                       favouriteTextColourHighlighted = BrandColour.Blue;

        /// <summary>
        /// Height in WPF units that kioskModeLabelRow takes while kiosk mode is on. It is 0
        /// otherwise.
        /// </summary>
        private static readonly int kioskModeLabelHeight = 40;
        
        #endregion

        #region Instantiation

        /// <summary>
        /// Leaves isInKioskMode false. Kiosk mode can still start later through
        /// PostViewDidLoadShared or the ScheduledTimeblockStarted event.
        /// </summary>
        public PlaybackController()
        {
        }

        /// <summary>
        /// Only sets the flag, so overlay taps go to the knock handler from the start. The kiosk
        /// label and the disabled buttons appear only once EnableKioskMode runs.
        /// </summary>
        public PlaybackController(bool isInKioskMode)
        {
            this.isInKioskMode = isInKioskMode;
        }

        #endregion

        /// <summary>
        /// Read by OnPlayPauseOverlayActioned. While true, taps on the overlay count as knocks and
        /// do not toggle playback.
        /// </summary>
        private bool isInKioskMode;

        /// <summary>
        /// Started in EnableKioskMode and reset in DisableKioskMode. Its elapsed milliseconds are
        /// the clock that HandleOverlayBackdoorKnock uses to measure the gap between taps.
        /// </summary>
        private Stopwatch kioskModeBackdoorStopwatch = new Stopwatch();
        /// <summary>
        /// Stopwatch time of the previous knock. The next knock is compared against it with a 500
        /// ms window.
        /// </summary>
        private long millisecondsAtLastBackdoorKnock = 0;
        /// <summary>
        /// Counts knocks that follow each other quickly. It drops to 0 on a gap of 500 ms or more,
        /// and again after reaching five.
        /// </summary>
        private int numberOfBackdoorKnocks = 0;

        /// <summary>
        /// Clipped grid in row 0 of the background layout. BindArtwork puts the blurred artwork
        /// into its Background brush, behind the overlay grid.
        /// </summary>
        private LayoutGrid artworkLayout;

        /// <summary>
        /// Row 1 of the overlay grid. Switching its height between 0 and kioskModeLabelHeight shows
        /// or hides the kiosk label without moving any other row definition.
        /// </summary>
        private RowDefinition kioskModeLabelRow;

        /// <summary>
        /// Null until CreateSettingsView runs on the first settings tap. settingsViewCreated stops
        /// the flyout from being built a second time.
        /// </summary>
        private Flyout settingsView = null;
        private bool settingsViewCreated = false;

        /// <summary>
        /// Holds one radio button per configured preset plus the player-default button.
        /// BindSettingsControlsNative enables or disables all of its children together.
        /// </summary>
        private LayoutGrid compressorPresetSelectorParent;

        /// <summary>
        /// Each BindArtwork(IAudioMedia) call cancels the previous source and replaces it, passing
        /// the new token to both artwork loads.
        /// </summary>
        private CancellationTokenSource artworkLoadCancellationTokenSource = null;

        /// <summary>
        /// Created in ViewDidLoadShared but placed in the static ArtistTitleAlbumLayout panel
        /// rather than in this controller's own view.
        /// </summary>
        private TickerLabel trackArtistLabel, trackTitleLabel, trackAlbumLabel;

        /// <summary>
        /// coverArtView is kept square by CoverArtLayoutUpdated.
        /// </summary>
        private IImageView backgroundView, coverArtView;
        /// <summary>
        /// Shares one grid cell with the cover art and is added after it, so it draws on top.
        /// TogglePlayPauseOverlay only animates its opacity.
        /// </summary>
        private IImageButton playPauseOverlay;

        private ILabel trackCountLabel, elapsedTimeLabel, remainingTimeLabel;
        private ISlider seekSlider;

        private IImageButton repeatButton, settingsButton, shuffleButton;
        private IIconTextButton favouriteButton, skipButton;
        private IImageButton previousButton, playPauseButton, nextButton;
        private ISlider volumeSlider;

        /// <summary>
        /// These compressor fields stay null until the first settings tap creates them, which is
        /// why ViewDidUnloadShared null-checks each one.
        /// </summary>
        private ILabel compressorOnOffLabel;
        private IToggleSwitch compressorOnOffSwitch;
        private ILabel compressorThresholdLabel;
        private ISlider compressorThresholdSlider;
        private ILabel compressorRatioLabel;
        private ISlider compressorRatioSlider;
        private ILabel compressorAttackLabel;
        private ISlider compressorAttackSlider;
        private ILabel compressorReleaseLabel;
        private ISlider compressorReleaseSlider;
        private ILabel compressorOutputGainLabel;
        private ISlider compressorOutputGainSlider;

        /// <summary>
        /// A text button rather than a plain label, so tapping the kiosk banner can open the
        /// informational alert.
        /// </summary>
        private ITextButton kioskModeLabel;

        /// <summary>
        /// Places the native views made in ViewDidLoadShared. The root is a two-row background
        /// grid: the artwork area takes the free height and the control strip gets 100 units. Over
        /// the artwork sits an overlay grid whose rows are, from top to bottom: a 90-unit
        /// track-count/seek/buttons strip, the kiosk label, the cover art, and a 40-unit
        /// favourite/skip bar.
        /// </summary>
        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();

            // Searches the main window's tree for the panel by name. The cast with the
            // null-forgiving operator expects Application to be a WPF Application that has a
            // MainWindow.
            var artistTitleAlbumLayout = (Application as System.Windows.Application)!.MainWindow.FindDescendant<StackPanel>("ArtistTitleAlbum");
            if (ArtistTitleAlbumLayout != artistTitleAlbumLayout)   // Once per main window: a window opened after a log-out has its own.
            {
                // Because the field is static, a second controller in the same window skips this
                // block, and its own ticker labels are not added to the panel.
                ArtistTitleAlbumLayout = artistTitleAlbumLayout;
                ArtistTitleAlbumLayout.VerticalAlignment = VerticalAlignment.Center;

                trackArtistLabel.AsNative<XLabel>(view =>
                {
                    // Each ticker label gets 2 units of padding above and 1 below, so the three
                    // stacked lines are spaced evenly.
                    view.Padding = new Thickness(0, 2, 0, 1);
                    ArtistTitleAlbumLayout.Children.Add(view);
                });

                trackTitleLabel.AsNative<XLabel>(view =>
                {
                    view.Padding = new Thickness(0, 2, 0, 1); 
                    
                    ArtistTitleAlbumLayout.Children.Add(view);
                });

                trackAlbumLabel.AsNative<XLabel>(view =>
                {
                    view.Padding = new Thickness(0, 2, 0, 1);
                    ArtistTitleAlbumLayout.Children.Add(view);
                });
            }
            
            // Row 0 takes all the height left over, and row 1 is the fixed 100-unit strip for the
            // transport buttons and volume.
            var backgroundLayout = new LayoutGrid() 
            { 
                Background = (SolidColorBrush)Colour.White,
            };

            backgroundLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            backgroundLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(100) });

            View.AsNative<XContainerView>().Children.Add(backgroundLayout);

            // ClipToBounds keeps the overlay grid and its children inside the artwork area.
            artworkLayout = new LayoutGrid()
            {
                ClipToBounds = true,
            };

            artworkLayout.SetRow(0);

            backgroundLayout.Children.Add(artworkLayout);


            // Starts at height 0, so the kiosk label takes no space until EnableKioskModeNative
            // enlarges this row.
            kioskModeLabelRow = new RowDefinition() { Height = new GridLength(0) };


            var overlayLayoutView = new LayoutGrid();
            overlayLayoutView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(90) });
            overlayLayoutView.RowDefinitions.Add(kioskModeLabelRow);                                 // has dynamic height
            overlayLayoutView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            overlayLayoutView.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });

            artworkLayout.Children.Add(overlayLayoutView);

            // 0.8 alpha white lets the blurred artwork background show faintly behind the labels
            // and buttons.
            var subControlLayout = new LayoutGrid()
            {
                Background = (SolidColorBrush)Colour.White.WithAlpha(0.8)
            };

            // A three-by-three grid. Row 0 holds the track count in the middle column, row 1 holds
            // elapsed | seek | remaining, and row 2 holds repeat | settings | shuffle. The rows
            // add up to 20 + 20 + 50 = 90, which is exactly the height of overlay row 0.
            subControlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20) });
            subControlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(20) });
            subControlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(50) });
            subControlLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });
            subControlLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            subControlLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });

            subControlLayout.SetRow(0);

            overlayLayoutView.Children.Add(subControlLayout);


            trackCountLabel.AsNative<XLabel>(view =>
            {
                view.HorizontalAlignment = HorizontalAlignment.Center;
                view.Padding = new Thickness(0, 6, 0, 0);

                view.SetRow(0);
                view.SetColumn(1);

                subControlLayout.Children.Add(view);
            });

            elapsedTimeLabel.AsNative<XLabel>(view =>
            {
                // The elapsed label pads 5 units on its right and the remaining label pads 5 on
                // its left, leaving a 5-unit gap on each side of the seek slider.
                view.Padding = new Thickness(0, 0, 5, 0);
                
                view.SetRow(1);
                view.SetColumn(0);

                subControlLayout.Children.Add(view);
            });

            seekSlider.AsNative<XSlider>(view =>
            {
                view.SetRow(1);
                view.SetColumn(1);

                subControlLayout.Children.Add(view);
            });

            remainingTimeLabel.AsNative<XLabel>(view =>
            {
                view.Padding = new Thickness(5, 0, 0, 0);

                view.SetRow(1);
                view.SetColumn(2);

                subControlLayout.Children.Add(view);
            });

            repeatButton.AsNative<XImageButton>(view =>
            {
                view.SetRow(2);
                view.SetColumn(0);

                subControlLayout.Children.Add(view);
            });

            settingsButton.AsNative<XImageButton>(view =>
            {
                view.SetRow(2);
                view.SetColumn(1);

                subControlLayout.Children.Add(view);
            });

            shuffleButton.AsNative<XImageButton>(view =>
            {
                view.SetRow(2);
                view.SetColumn(2);

                subControlLayout.Children.Add(view);
            });

            // Goes into overlay row 1, which is kioskModeLabelRow, so its space follows that row's
            // height. The label also starts hidden.
            kioskModeLabel.AsNative().SetRow(1);
            overlayLayoutView.Children.Add(kioskModeLabel.AsNative());

            // Row 2 of the overlay takes all the free height. The cover art and then the overlay
            // button are both added to this single-cell grid, so the button stacks on top.
            var coverArtHolder = new LayoutGrid();

            // LayoutUpdated fires after every layout pass anywhere in the tree, so the handler
            // must be cheap when there is nothing to change.
            coverArtHolder.LayoutUpdated += CoverArtLayoutUpdated;

            coverArtHolder.SetRow(2);

            overlayLayoutView.Children.Add(coverArtHolder);

            coverArtView.AsNative(view =>
            {
                view.Margin = new Thickness(30d);

                coverArtHolder.Children.Add(view);
            });

            playPauseOverlay.AsNative(view =>
            {
                coverArtHolder.Children.Add(view);
            });


            // The Auto-Star-Auto columns push favourite to the left edge and skip to the right
            // edge, with the bar's free width between them.
            var faveSkipLayout = new LayoutGrid();
            faveSkipLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            faveSkipLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            faveSkipLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(0, GridUnitType.Auto) });
            faveSkipLayout.Background = (SolidColorBrush)Colour.White.WithAlpha(0.8);

            faveSkipLayout.SetRow(3);

            favouriteButton.AsNative().Margin = new Thickness(15, 0, 0, 0);
            // TextHorizontalPositionAdjustment is set to 5 in ViewDidLoadShared, so the skip
            // button's right inset is 15 + 5 = 20 units, against 15 on the favourite side.
            skipButton.AsNative().Margin = new Thickness(0, 0, 15 + skipButton.TextHorizontalPositionAdjustment, 0);

            overlayLayoutView.Children.Add(faveSkipLayout);

            favouriteButton.AsNative<XIconTextButton>(view =>
            {
                view.SetColumn(0);

                faveSkipLayout.Children.Add(view);
            });

            skipButton.AsNative<XIconTextButton>(view =>
            {
                view.SetColumn(2);

                faveSkipLayout.Children.Add(view);
            });


            // Row 0 gets the strip's 100 units minus the 30-unit volume row, so the transport
            // buttons sit in 70 units.
            var controlLayout = new LayoutGrid()
            {
                Background = (SolidColorBrush)Colour.White
            };

            controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });

            controlLayout.SetRow(1);

            backgroundLayout.Children.Add(controlLayout);

            // 200 units wide to match the 50 + 100 + 50 columns. The play/pause margins of 25 on
            // each side leave that button 50 units in its 100-unit column.
            var playPausePreviousNextLayout = new LayoutGrid()
            {
                Width = 200
            };

            playPausePreviousNextLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });
            playPausePreviousNextLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(100) });
            playPausePreviousNextLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });

            playPausePreviousNextLayout.SetRow(0);

            controlLayout.Children.Add(playPausePreviousNextLayout);

            previousButton.AsNative<XImageButton>(view =>
            {
                view.SetColumn(0);

                playPausePreviousNextLayout.Children.Add(view);
            });

            playPauseButton.AsNative<XImageButton>(view =>
            {
                view.Margin = new Thickness(25, 0, 25, 0);
                view.SetColumn(1);

                playPausePreviousNextLayout.Children.Add(view);
            });

            nextButton.AsNative<XImageButton>(view =>
            {
                view.SetColumn(2);

                playPausePreviousNextLayout.Children.Add(view);
            });


            // 40 units for the volume icon, the rest for the slider, and 40 for the output-route
            // button.
            var volumeLayout = new LayoutGrid();
            volumeLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40) });
            volumeLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
            volumeLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(40) });

            volumeLayout.SetRow(1);

            controlLayout.Children.Add(volumeLayout);

            // The volume icon is not kept in a field. Its 12-unit bottom margin lifts it in line
            // with the slider.
            this.CreateView<XImageView>(view =>
            {
                view.Width = 16;
                view.Height = 12;

                view.Margin = new Thickness(0, 0, 0, 12);
                view.Image = Icon.Image("volume", 16f, BrandColour.Pink);

                view.SetColumn(0);
                volumeLayout.Children.Add(view);
            });

            volumeSlider.AsNative<XSlider>(view =>
            {
                view.SetColumn(1);
                volumeLayout.Children.Add(view);
            });

            // The route button is shifted 1 unit left and 10 up from its cell. Its Actioned
            // handler builds and opens the output-device menu.
            this.CreateView<XImageButton>(view =>
            {
                view.ScaleMode = ImageScaleMode.CenterCrop;

                view.Width = 40;
                view.Height = 40;

                view.RenderTransform = new TranslateTransform(-1d, -10d);

                view.Image = Image.FromBundle("playback_route").TintedImage(BrandColour.Blue);
                view.HighlightedImage = Image.FromBundle("playback_route").TintedImage(BrandColour.Pink);

                view.Actioned += AudioRouteButtonActioned;

                view.SetColumn(2);
                volumeLayout.Children.Add(view);
            });
        }

        /// <summary>
        /// Makes the cover art square by setting its width to its laid-out height, then asks for
        /// the artwork again at the new size. Setting Width starts another layout pass, and the
        /// inequality check ends the cycle once they match. For example, a 400-unit holder with the
        /// 30-unit margin gives an ActualHeight of 340: Width becomes 340 and one reload starts,
        /// and the next pass finds 340 == 340 and does nothing.
        /// </summary>
        private void CoverArtLayoutUpdated(object sender, EventArgs e)
        {
            coverArtView.AsNative(view =>
            {
                if (view.Width != view.ActualHeight)
                {
                    view.Width = view.ActualHeight;
                    BindArtwork(PlaybackEngine.Instance.CurrentMedia);
                }
            });
        }
        /// <summary>
        /// In WPF, Hidden still reserves layout space while Collapsed does not. Turning Hidden
        /// artist or album labels into Collapsed lets the remaining lines of the StackPanel close
        /// up.
        /// </summary>
        private void TrackTitleAlbumViewsBound()
        {
            if (trackArtistLabel.Visibility == Visibility.Hidden)
            {
                trackArtistLabel.Visibility = Visibility.Collapsed;
            }

            if (trackAlbumLabel.Visibility == Visibility.Hidden)
            {
                trackAlbumLabel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The sharp image goes to the cover view and the blurred one fills the artwork grid's
        /// background. UniformToFill scales it to cover the whole area while keeping its aspect
        /// ratio, and crops the overflow.
        /// </summary>
        private void BindArtwork(ArtworkLoadResult<Image> artworkLoadResult, ArtworkLoadResult<Image> blurredArtworkLoadResult)
        {
            coverArtView.Image = artworkLoadResult.Artwork;
            artworkLayout.Background = new ImageBrush((BitmapSource)blurredArtworkLoadResult.Artwork)
            {
                Stretch = Stretch.UniformToFill
            };
        }

        /// <summary>
        /// Showing is always instant (0 ms). Hiding fades over 1000 ms when animated and is instant
        /// when not. For example, (false, true) fades to opacity 0 over 1 s, and (false, false)
        /// snaps to 0. A WPF element at opacity 0 still takes clicks, so taps on the cover art
        /// still reach OnPlayPauseOverlayActioned.
        /// </summary>
        private void TogglePlayPauseOverlay(bool visible, bool animated = true)
        {
            var playPauseOverlayNative = playPauseOverlay.AsNative<XImageButton>();
            
            var overlayShowAnimation = new DoubleAnimation()
            {
                To = visible ? 1 : 0,
                Duration = new Duration(TimeSpan.FromMilliseconds((animated && !visible) ? 1000 : 0))
            };

            // BeginAnimation with the default handoff replaces any opacity animation already
            // running, so a quick show after a fade stops the fade.
            playPauseOverlayNative.BeginAnimation(UIElement.OpacityProperty, overlayShowAnimation);
        }

        #region Settings View Implementation

        /// <summary>
        /// Builds the flyout once. It must run after OnSettingsButtonActioned has created the
        /// compressor controls, because it places those fields. The twelve rows take 40 + 30 + 5 ×
        /// (25 + 40) = 395 units, plus 15-unit margins on both the container and the grid (60 units
        /// in total), which fits in the 480-unit flyout.
        /// </summary>
        private void CreateSettingsView()
        {
            if (!settingsViewCreated)
            {
                settingsView = new Flyout()
                {
                    Position = MahApps.Metro.Controls.Position.Right,
                    Width = 400f,
                    Height = 480f
                };
                ((MahApps.Metro.Controls.MetroWindow)System.Windows.Window.GetWindow(View.AsNative())).Flyouts.Items.Add(settingsView);
                

                var view = new XContainerView
                {
                    Background = (SolidColorBrush)Colour.White.WithAlpha(0.1),
                    Margin = new Thickness(15d)
                };

                settingsView.Content = view;

                var controlLayout = new LayoutGrid()
                {
                    Margin = new Thickness(15),
                    ClipToBounds = true
                };

                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });     //   1. On/Off label + switch
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30) });     //   2. Preset selector
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25) });     //   3. Threshold label
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });     //   4. Threshold slider
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25) });     //   5. Ratio label
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });     //   6. Ratio slider
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25) });     //   7. Attack label
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });     //   8. Attack slider
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25) });     //   9. Release label
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });     //  10. Release slider
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(25) });     //  11. Output gain label
                controlLayout.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(40) });     //  12. Output gain slider

                view.Children.Add(controlLayout);

                // The label takes the remaining width and the switch gets a 50-unit column, and is
                // itself 47 wide.
                var onOffLayout = new LayoutGrid();
                onOffLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
                onOffLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(50) });

                onOffLayout.SetRow(0);

                controlLayout.Children.Add(onOffLayout);

                compressorOnOffLabel.AsNative<XLabel>(view =>
                {
                    view.Padding = new Thickness(0, 3, 0, 0);
                    view.VerticalContentAlignment = VerticalAlignment.Top;
                    view.TextColour = Colour.White;

                    view.SetColumn(0);
                    onOffLayout.Children.Add(view);
                });

                compressorOnOffSwitch.AsNative<ToggleSwitch>(view =>
                {
                    view.Width = 47;

                    view.SetColumn(1);
                    onOffLayout.Children.Add(view);
                });

                compressorPresetSelectorParent = new LayoutGrid();
                
                compressorPresetSelectorParent.SetRow(1);

                controlLayout.Children.Add(compressorPresetSelectorParent);

                // index ends up holding the position of the preset whose key matches the saved
                // key, or stays -1 when none matches, which checks the player-default button. i
                // serves as both each button's Tag and its column.
                var index = -1;
                var i = 0;
                foreach (var preset in Settings.Configuration.AudioCompressorSettings)
                {
                                    compressorPresetSelectorParent.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Auto) });

                    // Tag = i lets the int overload of CompressorSettingsPresetChanged find this
                    // preset by its position in the configuration array. The shared GroupName
                    // makes the buttons mutually exclusive.
                    var presetSelector = new RadioButton()
                    {
                        Tag = i,
                        GroupName = "SettingsPresets",
                        VerticalAlignment = VerticalAlignment.Top,
                        Margin = new Thickness(0, 0, 10, 0),
                        Content = preset.AppSettingsLabel
                    };

                    if (preset.Key == Settings.AudioCompressorSettingsKey)
                    {
                        index = i;
                        // Both IsChecked here and in the player-default initializer are set before
                        // the Checked handler is attached, so the initial selection does not apply
                        // a preset.
                        presetSelector.IsChecked = (preset.Key == Settings.AudioCompressorSettingsKey);
                    }

                    presetSelector.Checked += CompressorSettingsPresetChanged;

                    presetSelector.SetColumn(i);

                    compressorPresetSelectorParent.Children.Add(presetSelector);

                    i++;
                }
                                // After the loop, i equals the number of presets. With 3 presets,
                                // for example, the presets fill columns 0 to 2 and the default
                                // goes in column 3.
                                compressorPresetSelectorParent.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1.0, GridUnitType.Auto) });

                // Tag -1 falls outside the range check in CompressorSettingsPresetChanged, which
                // then applies AudioCompressorSettings.PlayerDefault.
                var playerDefaultPresetSelector = new RadioButton()
                {
                    Tag = -1,
                    GroupName = "SettingsPresets",
                    VerticalAlignment = VerticalAlignment.Top,
                    Content = AudioCompressorSettings.PlayerDefault.AppSettingsLabel,
                    IsChecked = (index == -1)
                };

                playerDefaultPresetSelector.Checked += CompressorSettingsPresetChanged;

                playerDefaultPresetSelector.SetColumn(i);

                compressorPresetSelectorParent.Children.Add(playerDefaultPresetSelector);


                // The labels and sliders take rows 2 to 11, which are the 1-based rows 3 to 12
                // listed beside the row definitions.
                compressorThresholdLabel.AsNative<XLabel>(view =>
                {
                    view.TextColour = Colour.White;

                    view.SetRow(2);
                    controlLayout.Children.Add(view);
                });

                compressorThresholdSlider.AsNative<XSlider>(view =>
                {
                    view.SetRow(3);
                    controlLayout.Children.Add(view);
                });

                compressorRatioLabel.AsNative<XLabel>(view =>
                {
                    view.TextColour = Colour.White;

                    view.SetRow(4);
                    controlLayout.Children.Add(view);
                });

                compressorRatioSlider.AsNative<XSlider>(view =>
                {
                    view.SetRow(5);
                    controlLayout.Children.Add(view);
                });

                compressorAttackLabel.AsNative<XLabel>(view =>
                {
                    view.TextColour = Colour.White;

                    view.SetRow(6);
                    controlLayout.Children.Add(view);
                });

                compressorAttackSlider.AsNative<XSlider>(view =>
                { 
                    view.SetRow(7);
                    controlLayout.Children.Add(view);
                });

                compressorReleaseLabel.AsNative<XLabel>(view =>
                {
                    view.TextColour = Colour.White;

                    view.SetRow(8);
                    controlLayout.Children.Add(view);
                });

                compressorReleaseSlider.AsNative<XSlider>(view =>
                {
                    view.SetRow(9);
                    controlLayout.Children.Add(view);
                });

                compressorOutputGainLabel.AsNative<XLabel>(view =>
                {
                    view.TextColour = Colour.White;

                    view.SetRow(10);
                    controlLayout.Children.Add(view);
                });

                compressorOutputGainSlider.AsNative<XSlider>(view =>
                {
                    view.SetRow(11);
                    controlLayout.Children.Add(view);
                });
                
                settingsViewCreated = true;
            }
        }

        /// <summary>
        /// Expects CreateSettingsView to have run, since settingsView is null before that.
        /// </summary>
        private void PresentSettings()
        {
            settingsView.IsOpen = true;
        }

        /// <summary>
        /// Enables or disables every preset button and the five sliders. The on/off switch is left
        /// as it is, so the compressor can always be switched back on.
        /// </summary>
        private void BindSettingsControlsNative(bool compressorOn)
        {
            foreach (System.Windows.UIElement child in compressorPresetSelectorParent.Children)
            {
                child.IsEnabled = compressorOn;
            }

            compressorThresholdSlider.AsNative().IsEnabled = compressorOn;
            compressorRatioSlider.AsNative().IsEnabled = compressorOn;
            compressorAttackSlider.AsNative().IsEnabled = compressorOn;
            compressorReleaseSlider.AsNative().IsEnabled = compressorOn;
            compressorOutputGainSlider.AsNative().IsEnabled = compressorOn;
        }

        // Shim function to connect an event handler to an (int) index instead of a strongly-typed WPF radiobutton
        private void CompressorSettingsPresetChanged(object sender, RoutedEventArgs e)
        {
            // Every preset button, including the default one, stores an int Tag, so the unboxing
            // cast matches every button this class creates.
            CompressorSettingsPresetChanged((int)((RadioButton)sender).Tag);
        }
        
        #endregion

        /// <summary>
        /// Seeking is allowed only in debug mode and only while media is loaded. Otherwise the
        /// slider just shows the playback position.
        /// </summary>
        private void BindSeekSlider()
        {
            seekSlider.AsNative().IsEnabled = Application.DebugModeEnabled && PlaybackEngine.Instance.CurrentMedia != null;
        }

        /// <summary>
        /// Builds a fresh menu on each click, anchored to the button. The awaits for the current
        /// device and the device list finish before the menu opens. Each item is checked when its
        /// ID matches the current device. Because a foreach variable is captured per iteration,
        /// each Click handler switches to its own device. With no devices, the menu shows one item
        /// with no click handler.
        /// </summary>
        private async void AudioRouteButtonActioned(object sender, EventArgs e)
        {
            var menu = new ContextMenu()
            {
                HasDropShadow = false,
                Padding = new Thickness(4, 0, 4, 2),
                PlacementTarget = (FrameworkElement)sender
            };

            var currentDevice = await AudioIO.GetCurrentOutputDeviceAsync();

            foreach (var device in await AudioIO.GetOutputDevicesAsync())
            {
                var deviceItem = new MenuItem()
                {
                    Header = device.Name,
                    IsCheckable = true,
                    IsChecked = device.ID == currentDevice.ID
                };

                deviceItem.Click += async (itemSender, itemArgs) =>
                {
                    await AudioIO.SetCurrentOutputDeviceAsync(device);
                };

                menu.Items.Add(deviceItem);
            }

            if (menu.Items.Count == 0)
            {
                menu.Items.Add(new MenuItem() { Header = Strings.PlaybackNoAudioOutputsAvailable });
            }

            menu.IsOpen = true;
        }

        /// <summary>
        /// No-op on this platform. EnableKioskMode calls it on the UI thread.
        /// </summary>
        private void DisableBackButtonNative()
        {
        }

        /// <summary>
        /// No-op on this platform. DisableKioskMode calls it on the UI thread.
        /// </summary>
        private void EnableBackButtonNative()
        {
        }

        private void EnableKioskModeNative()
        {
            kioskModeLabelRow.Height = new GridLength(kioskModeLabelHeight);
        }
        
        private void DisableKioskModeNative()
        {
            kioskModeLabelRow.Height = new GridLength(0);
        }

        /// <summary>
        /// Called after the knock sequence leaves kiosk mode, so the playback screen is closed
        /// through the main window controller.
        /// </summary>
        private void DismissModalPlaybackControllerNative()
        {
            Application.MainWindowController.DismissModalPlaybackController();
        }

        /// <summary>
        /// Resolved through Once&lt;IAudioIOService&gt;.Get with a factory that asks
        /// App.ServiceProvider. The "!" only silences the nullability warning: an unregistered
        /// service still gives null.
        /// </summary>
        private IAudioIOService AudioIO => Once<IAudioIOService>.Get(() => (IAudioIOService)App.ServiceProvider.GetService(typeof(IAudioIOService)) !);

        #region View Lifecycle

        /// <summary>
        /// Creates every view and subscribes to the engine, audio and debug-mode events. Each of
        /// these event subscriptions is removed in ViewDidUnloadShared, so a new one needs a
        /// matching removal there.
        /// </summary>
        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();

            PlaybackEngine.Instance.PlaybackStarted += OnPlaybackStarted;
            PlaybackEngine.Instance.PlaybackPaused += OnPlaybackPaused;
            PlaybackEngine.Instance.MediaChanged += OnMediaChanged;
            PlaybackEngine.Instance.PositionChanged += OnPlaybackPositionChanged;
            PlaybackEngine.Instance.ScheduledTimeblockStarted += OnScheduledTimeblockStarted;
            PlaybackEngine.Instance.ScheduledTimeblockEnded += OnScheduledTimeblockEnded;
            AudioIO.OutputVolumeChanged += OnOutputVolumeChanged;
            Application.DebugModeChanged += OnDebugModeChanged;

            trackArtistLabel = this.CreateView<TickerLabel>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaRegular(13f);
                // Artist and album text is dark on phones and white elsewhere. The title is always
                // blue.
                view.TextColour = HardwareInfo.IsPhone() ? BrandColour.DarkText : Colour.White;
            });

            trackTitleLabel = this.CreateView<TickerLabel>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(13f);
                view.TextColour = BrandColour.Blue;
            });

            trackAlbumLabel = this.CreateView<TickerLabel>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaRegular(13f);
                view.TextColour = HardwareInfo.IsPhone() ? BrandColour.DarkText : Colour.White;
            });

            backgroundView = this.CreateView<IImageView>(view =>
            {
                view.BackgroundColour = BrandColour.DarkGrey;
                view.ScaleMode = ImageScaleMode.Fill;
            });

            coverArtView = this.CreateView<IImageView>(view =>
            {
                view.ScaleMode = ImageScaleMode.CenterInside;
            });

            // A 0.25-alpha black backdrop dims the cover art under the large icon. The icon starts
            // as pause or play to match the engine's current state.
            playPauseOverlay = this.CreateView<IImageButton>(view =>
            {
                view.BackgroundColour = Colour.Black.WithAlpha(0.25);
                view.ScaleMode = ImageScaleMode.CenterCrop;
                view.Image = PlaybackEngine.Instance.IsPlaying ? pauseImageLarge : playImageLarge;
                view.Actioned += OnPlayPauseOverlayActioned;
            });

            trackCountLabel = this.CreateView<Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Center;
                view.Font = BrandFont.ProximaNovaBold(13f);
            });

            elapsedTimeLabel = this.CreateView<Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Right;
                view.Font = BrandFont.ProximaNovaBold(13f);
            });

            remainingTimeLabel = this.CreateView<Label>(view =>
            {
                view.HorizontalGravity = HorizontalGravity.Left;
                view.Font = BrandFont.ProximaNovaBold(13f);
            });

            // Position updates also set this slider's Value, so OnSeekSliderValueChanged seeks
            // only when e.IsFromUserInteraction is true.
            seekSlider = this.CreateView<ISlider>(view =>
            {
                view.ValueChanged += OnSeekSliderValueChanged;
            });

            // Sets the slider's enabled state as soon as it exists, before any media event
            // arrives.
            BindSeekSlider();

            repeatButton = this.CreateView<IImageButton>(view =>
            {
                // Hidden when the configuration turns repeat off. The icon copies the engine's
                // current repeat flag.
                view.IsHidden = !Settings.Configuration.PlaybackRepeatEnabled;
                view.Image = PlaybackEngine.Instance.IsRepeatEnabled ? repeatImageHighlighted : repeatImage;
                view.Actioned += OnRepeatButtonActioned;
            });

            settingsButton = this.CreateView<IImageButton>(view =>
            {
                // Visible only in debug mode. OnDebugModeChanged keeps this in step later.
                view.IsHidden = !Application.DebugModeEnabled;
                view.Image = Icon.Image("sliders-h", 20f, BrandColour.LightGrey);
                view.Actioned += OnSettingsButtonActioned;
            });

            shuffleButton = this.CreateView<IImageButton>(view =>
            {
                view.Image = PlaybackEngine.Instance.IsShuffleEnabled ? shuffleImageHighlighted : shuffleImage;
                view.Actioned += OnShuffleButtonActioned;
            });

            favouriteButton = this.CreateView<IIconTextButton>(view =>
            {
                view.IsHidden = !Settings.Configuration.SongFavouritingEnabled;
                // Transparent in both states with no border, so only the icon and text show. The
                // 5-unit text adjustment also feeds the skip button's margin in ViewDidLoadNative.
                view.BackgroundColour = view.HighlightedBackgroundColour = Colour.Transparent;
                view.BorderWidth = 0f;
                view.TextHorizontalPositionAdjustment = 5;
                view.Icon = favouriteImage;
                view.HighlightedIcon = favouriteImageHighlighted;
                view.Font = BrandFont.ProximaNovaBold(14f);
                view.TextColour = favouriteTextColour;
                view.HighlightedTextColour = favouriteTextColourHighlighted;
                view.Text = Strings.PlaybackFavouriteButtonLabel;
                view.Actioned += OnFavouriteButtonActioned;
            });

            skipButton = this.CreateView<IIconTextButton>(view =>
            {
                view.IsHidden = !Settings.Configuration.SongBlockingEnabled;
                view.BackgroundColour = view.HighlightedBackgroundColour = Colour.Transparent;
                view.BorderWidth = 0f;
                view.TextHorizontalPositionAdjustment = 5;
                // Icon and text colour are the same in both states, so the skip button shows no
                // pressed tint.
                view.Icon = view.HighlightedIcon = ViewController.Icon.Image("ban", 16f, BrandColour.LightGrey);
                view.Font = BrandFont.ProximaNovaBold(14f);
                view.TextColour = view.HighlightedTextColour = BrandColour.LightGrey;
                view.Text = Strings.PlaybackSkipButtonLabel;
                view.Actioned += OnBlockButtonActioned;
            });

            previousButton = this.CreateView<IImageButton>(view =>
            {
                view.Image = Icon.Image("backward", 30f, BrandColour.LightGrey);
                view.HighlightedImage = view.Image.TintedImage(BrandColour.Pink);
                view.Actioned += OnPreviousButtonActioned;
            });

            playPauseButton = this.CreateView<IImageButton>(view =>
            {
                view.Image = playImage;
                view.HighlightedImage = playImageHighlighted;
                view.Actioned += OnPlayPauseButtonActioned;
            });

            nextButton = this.CreateView<IImageButton>(view =>
            {
                view.Image = Icon.Image("forward", 30f, BrandColour.LightGrey);
                view.HighlightedImage = view.Image.TintedImage(BrandColour.Pink);
                view.Actioned += OnNextButtonActioned;
            });

            // The handler is attached only after the awaited volume read, so assigning the initial
            // Value does not reach OnVolumeSliderValueChanged and write the volume back.
            volumeSlider = this.CreateView<ISlider>(async view =>
            {
                view.Value = await AudioIO.GetOutputVolumeAsync();
                view.ValueChanged += OnVolumeSliderValueChanged;
            });

            // Starts hidden with empty text. EnableKioskMode fills in the timeblock text and
            // unhides it. The pressed state uses a darker blue.
            kioskModeLabel = this.CreateView<ITextButton>(view =>
            {
                view.Font = BrandFont.ProximaNovaBold(13f);
                view.Text = string.Empty;
                view.BackgroundColour = BrandColour.Blue;
                view.TextColour = Colour.White;
                view.IsHidden = true;
                view.BorderWidth = 0f;
                view.Actioned += OnKioskInformationTap;
                view.HighlightedBackgroundColour = BrandColour.Blue.DarkerShade();
            });
        }

        private void OnKioskInformationTap(object sender, EventArgs e)
        {
            DisplayKioskModeAlert();
        }

        /// <summary>
        /// Puts up the default artwork, 0.1 s later on phones and at once elsewhere. If the engine
        /// already has an active timeblock, kiosk mode starts now instead of waiting for
        /// ScheduledTimeblockStarted.
        /// </summary>
        public override void PostViewDidLoadShared()
        {
            base.PostViewDidLoadShared();

            if (HardwareInfo.IsPhone())
            {
                Async.DoAfter(0.1, () => BindDefaultArtwork());
            }
            else
            {
                BindDefaultArtwork();
            }

            if (PlaybackEngine.Instance.ActiveTimeblock != null)
            {
                EnableKioskMode();
            }
        }

        /// <summary>
        /// Hides the main window's now-playing button while this screen shows. When a playlist and
        /// media are loaded, it sets the play/pause icons at once, replays OnMediaChanged with the
        /// engine's current state 0.1 s later to fill the labels and artwork, and fades the overlay
        /// after 1 s if playback is running. A paused player keeps the overlay visible.
        /// </summary>
        public override void ViewWillAppearShared(bool animated)
        {
            base.ViewWillAppearShared(animated);

            Application.MainWindowController.SetPlayingButtonHidden(true);

            if (PlaybackEngine.Instance.CurrentPlaylist != null && PlaybackEngine.Instance.CurrentMedia != null)
            {
                playPauseButton.Image = PlaybackEngine.Instance.IsPlaying ? pauseImage : playImage;
                playPauseButton.HighlightedImage = PlaybackEngine.Instance.IsPlaying ? pauseImageHighlighted : playImageHighlighted;

                Async.DoAfter(0.1, () =>
                {
                    OnMediaChanged(this, new PlaybackEngine.PlaybackStateChangedEventArgs(
                        PlaybackEngine.Instance.CurrentPlaylist,
                        PlaybackEngine.Instance.CurrentMedia,
                        PlaybackEngine.Instance.CurrentMediaIsViaRecurrentPlaylist,
                        PlaybackEngine.Instance.CurrentMediaIsJukeboxRequest));
                });

                Async.DoAfter(1d, () =>
                {
                    if (PlaybackEngine.Instance.IsPlaying)
                    {
                        TogglePlayPauseOverlay(false);
                    }
                });
            }
        }

        /// <summary>
        /// Shows the main window's now-playing button again only when there is media to return to.
        /// </summary>
        public override void ViewWillDisappearShared(bool animated)
        {
            base.ViewWillDisappearShared(animated);

            if (PlaybackEngine.Instance.CurrentMedia != null)
            {
                Application.MainWindowController?.SetPlayingButtonHidden(false);
            }
        }

        /// <summary>
        /// Disposes the bound images and undoes every handler wiring made in ViewDidLoadShared and
        /// OnSettingsButtonActioned. The compressor controls are null-checked because they exist
        /// only after the settings view has been opened. The base call comes last, after this
        /// class's own cleanup.
        /// </summary>
        public override void ViewDidUnloadShared()
        {
            coverArtView.Image?.Dispose();
            backgroundView.Image?.Dispose();

            PlaybackEngine.Instance.PlaybackStarted -= OnPlaybackStarted;
            PlaybackEngine.Instance.PlaybackPaused -= OnPlaybackPaused;
            PlaybackEngine.Instance.MediaChanged -= OnMediaChanged;
            PlaybackEngine.Instance.PositionChanged -= OnPlaybackPositionChanged;
            PlaybackEngine.Instance.ScheduledTimeblockStarted -= OnScheduledTimeblockStarted;
            PlaybackEngine.Instance.ScheduledTimeblockEnded -= OnScheduledTimeblockEnded;
            AudioIO.OutputVolumeChanged -= OnOutputVolumeChanged;
            Application.DebugModeChanged -= OnDebugModeChanged;

            playPauseOverlay.Actioned -= OnPlayPauseOverlayActioned;
            seekSlider.ValueChanged -= OnSeekSliderValueChanged;
            repeatButton.Actioned -= OnRepeatButtonActioned;
            settingsButton.Actioned -= OnSettingsButtonActioned;
            shuffleButton.Actioned -= OnShuffleButtonActioned;
            favouriteButton.Actioned -= OnFavouriteButtonActioned;
            skipButton.Actioned -= OnBlockButtonActioned;
            previousButton.Actioned -= OnPreviousButtonActioned;
            playPauseButton.Actioned -= OnPlayPauseButtonActioned;
            nextButton.Actioned -= OnNextButtonActioned;
            volumeSlider.ValueChanged -= OnVolumeSliderValueChanged;

            if (compressorOnOffSwitch != null)
            {
                compressorOnOffSwitch.ValueChanged -= OnCompressorOnOffSwitchValueChanged;
            }

            if (compressorThresholdSlider != null)
            {
                compressorThresholdSlider.ValueChanged -= OnCompressorSliderValueChanged;
            }

            if (compressorRatioSlider != null)
            {
                compressorRatioSlider.ValueChanged -= OnCompressorSliderValueChanged;
            }

            if (compressorAttackSlider != null)
            {
                compressorAttackSlider.ValueChanged -= OnCompressorSliderValueChanged;
            }

            if (compressorReleaseSlider != null)
            {
                compressorReleaseSlider.ValueChanged -= OnCompressorSliderValueChanged;
            }

            if (compressorOutputGainSlider != null)
            {
                compressorOutputGainSlider.ValueChanged -= OnCompressorSliderValueChanged;
            }

            base.ViewDidUnloadShared();
        }

        /// <summary>
        /// The background gets a 1×1 dark grey image at once. The default cover loads on the thread
        /// pool and is assigned back on the main thread.
        /// </summary>
        private void BindDefaultArtwork()
        {
            Task.Run(async () =>
            {
                var defaultArtwork = await ArtworkService.LoadDefaultArtworkAsync();

                Async.DoOnMain(() =>
                {
                    coverArtView.Image = defaultArtwork;
                });
            });

            backgroundView.Image = BrandColour.DarkGrey.ToImage(1, 1);
        }

        #endregion

        #region Settings Binding

        /// <summary>
        /// Sets the switch's state from code. The switch handler acts only when
        /// e.IsFromUserInteraction is true.
        /// </summary>
        private void BindSettingsControls(bool compressorOn)
        {
            compressorOnOffSwitch.On = compressorOn;
            BindSettingsControlsNative(compressorOn);
        }

        /// <summary>
        /// Writes one label as the setting's native value followed by its normalised value as a
        /// percentage. GetValue 0.5 gives "50.00". The formats are: threshold and output gain in dB
        /// with 1 decimal, ratio as "x.x:1", and attack and release in seconds with 4 decimals. For
        /// example, a native ratio of 4 and a normalised 0.25 give "…: 4.0:1 (25.00%)".
        /// </summary>
        private void BindSettingValueLabel(CompressorSetting setting)
        {
            if (setting == CompressorSetting.OutputGain)
            {
                Log.Info($"Native value for OutputGain in compressor is: {PlaybackEngine.Instance.Compressor.GetNativeValue(setting)}");
            }

            var nativeValue = PlaybackEngine.Instance.Compressor.GetNativeValue(setting);
            var percentage = (PlaybackEngine.Instance.Compressor.GetValue(setting) * 100f).ToString("N2");

            switch (setting)
            {
                case CompressorSetting.Threshold:
                    compressorThresholdLabel.Text = $"{Strings.PlaybackSettingsCompressorThresholdLabel}: {nativeValue:F1} dB ({percentage}%)";
                    break;

                case CompressorSetting.Ratio:
                    compressorRatioLabel.Text = $"{Strings.PlaybackSettingsCompressorRatioLabel}: {nativeValue:F1}:1 ({percentage}%)";
                    break;

                case CompressorSetting.Attack:
                    compressorAttackLabel.Text = $"{Strings.PlaybackSettingsCompressorAttackLabel}: {nativeValue:F4} {Strings.PlaybackSettingsCompressorSecondsValue} ({percentage}%)";
                    break;

                case CompressorSetting.Release:
                    compressorReleaseLabel.Text = $"{Strings.PlaybackSettingsCompressorReleaseLabel}: {nativeValue:F4} {Strings.PlaybackSettingsCompressorSecondsValue} ({percentage}%)";
                    break;

                case CompressorSetting.OutputGain:
                    compressorOutputGainLabel.Text = $"{Strings.PlaybackSettingsCompressorOutputGainLabel}: {nativeValue:F1} dB ({percentage}%)";
                    break;
            }
        }

        /// <summary>
        /// Any index outside 0..Length-1 falls back to PlayerDefault. With 3 presets, both -1 and 3
        /// choose the default. It applies all five values to the engine, moves the sliders and
        /// refreshes the labels. The key is saved only for a non-default preset, so choosing the
        /// default leaves the stored key unchanged.
        /// </summary>
        private void CompressorSettingsPresetChanged(int settingsPresetIndex)
        {
            var presets = Settings.Configuration.AudioCompressorSettings;
            var preset = AudioCompressorSettings.PlayerDefault;

            if (settingsPresetIndex >= 0 && settingsPresetIndex < presets.Length)
            {
                preset = presets[settingsPresetIndex];
            }

            PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Threshold, preset.Threshold);
            PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Ratio, preset.Ratio);
            PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Attack, preset.Attack);
            PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Release, preset.Release);
            PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.OutputGain, preset.OutputGain);

            compressorThresholdSlider.SetValue(preset.Threshold, true);
            compressorRatioSlider.SetValue(preset.Ratio, true);
            compressorAttackSlider.SetValue(preset.Attack, true);
            compressorReleaseSlider.SetValue(preset.Release, true);
            compressorOutputGainSlider.SetValue(preset.OutputGain, true);

            BindSettingValueLabel(CompressorSetting.Threshold);
            BindSettingValueLabel(CompressorSetting.Ratio);
            BindSettingValueLabel(CompressorSetting.Attack);
            BindSettingValueLabel(CompressorSetting.Release);
            BindSettingValueLabel(CompressorSetting.OutputGain);

            if (preset.Key != AudioCompressorSettings.PlayerDefault.Key)
            {
                Settings.AudioCompressorSettingsKey = preset.Key;
            }
        }

        #endregion

        #region Playback Event Handlers

        /// <summary>
        /// Shows the pause icons and fades the overlay out over 1 s.
        /// </summary>
        private void OnPlaybackStarted(object sender, PlaybackEngine.PlaybackStateChangedEventArgs e)
        {
            Async.DoOnMain(() =>
            {
                playPauseButton.Image = pauseImage;
                playPauseButton.HighlightedImage = pauseImageHighlighted;
                playPauseOverlay.Image = pauseImageLarge;

                TogglePlayPauseOverlay(false);
            });
        }

        /// <summary>
        /// Shows the play icons and the overlay at once, with no fade.
        /// </summary>
        private void OnPlaybackPaused(object sender, PlaybackEngine.PlaybackStateChangedEventArgs e)
        {
            Async.DoOnMain(() =>
            {
                playPauseButton.Image = playImage;
                playPauseButton.HighlightedImage = playImageHighlighted;
                playPauseOverlay.Image = playImageLarge;

                TogglePlayPauseOverlay(true);
            });
        }

        /// <summary>
        /// Shows the title with a fallback, then hides artist and album and brings them back only
        /// for songs: artist always with a fallback, album only when it is non-null. The track
        /// count uses the first matching case: none, advertisement, featured, jukebox, then "n of
        /// m". PlaybackItemIndex -1 gives itemNumber 0, which blanks the label, and index 2 of 10
        /// shows 3 and 10.
        /// </summary>
        private void OnMediaChanged(object sender, PlaybackEngine.PlaybackStateChangedEventArgs e)
        {
            Async.DoOnMain(() =>
            {
                trackTitleLabel.Text = e.Media?.Title ?? Strings.PlaybackMediaUnknownTitle;
                trackArtistLabel.IsHidden = true;
                trackAlbumLabel.IsHidden = true;

                if (e.Media is ISong song)
                {
                    trackArtistLabel.Text = song.Artist ?? Strings.PlaybackMediaUnknownArtist;
                    trackArtistLabel.IsHidden = false;

                    if (song.Album != null)
                    {
                        trackAlbumLabel.Text = song.Album;
                        trackAlbumLabel.IsHidden = false;
                    }
                }

                // Runs after the IsHidden changes so that hidden lines are collapsed out of the
                // panel.
                TrackTitleAlbumViewsBound();

                var itemCount = PlaybackEngine.Instance.PlaybackItemCount;
                var itemNumber = PlaybackEngine.Instance.PlaybackItemIndex + 1;

                if (e.Media == null || itemCount == 0 || itemNumber == 0)
                {
                    trackCountLabel.Text = "";
                }
                else if (e.Media.IsAdvertisement)
                {
                    trackCountLabel.Text = Strings.PlaybackTrackAdvertisement;
                }
                else if (e.ViaRecurrentPlaylist)
                {
                    trackCountLabel.Text = Strings.PlaybackTrackFeatured;
                }
                else if (e.ViaJukeboxRequest)
                {
                    trackCountLabel.Text = Strings.PlaybackTrackJukeboxRequest;
                }
                else
                {
                    trackCountLabel.Text = string.Format(Strings.PlaybackTrackCount, itemNumber, itemCount);
                }

                // Brings the star icon and text colour in line with whether the new media is
                // already a favourite.
                var isFavourite = FavouritesPlaylist.Instance.ContainsItem(e.Media);
                favouriteButton.Icon = isFavourite ? favouriteImageHighlighted : favouriteImage;
                favouriteButton.TextColour = isFavourite ? favouriteTextColourHighlighted : favouriteTextColour;

                BindSeekSlider();
                BindArtwork(e.Media);
            });
        }

        /// <summary>
        /// Requests artwork at the cover view's larger side in physical pixels, rounded up. For
        /// example, 340 × 340 units at a density of 1.5 gives ceil(510) = 510. Both loads share the
        /// token, and WhenAll waits for both before binding them together on the main thread. A
        /// cancellation surfaces as OperationCanceledException, which is only logged.
        /// </summary>
        private void BindArtwork(IAudioMedia media)
        {
            artworkLoadCancellationTokenSource?.Cancel();
            artworkLoadCancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = artworkLoadCancellationTokenSource.Token;

            var artworkSize = (int)Math.Ceiling(Math.Max(coverArtView.Width * HardwareInfo.ScreenDensity, coverArtView.Height * HardwareInfo.ScreenDensity));

            Task.Run(async () =>
            {
                try
                {
                    var artworkTask = ArtworkService.LoadArtworkAsync<Image>(media, artworkSize, false, cancellationToken);
                    // This overload, with the extra 50f argument, produces the image used for the
                    // background brush.
                    var blurredArtworkTask = ArtworkService.LoadArtworkAsync(media, artworkSize, 50f, false, cancellationToken);

                    await Task.WhenAll(artworkTask, blurredArtworkTask);

                    Async.DoOnMain(() =>
                    {
                        BindArtwork(artworkTask.Result, blurredArtworkTask.Result);
                    });
                }
                catch (OperationCanceledException)
                {
                    Log.Debug("Artwork load cancelled.");
                }
            });
        }

        /// <summary>
        /// The remaining time is the duration rounded up to whole seconds minus the position. For
        /// example, 200.4 s with 30.2 s played gives 201 − 30.2 = 170.8 s, shown as "-2:50". The
        /// "m" format shows only the minutes component, so times of an hour or more lose their
        /// hours. The seek slider gets the played fraction, 30.2 / 200.4 ≈ 0.15.
        /// </summary>
        private void OnPlaybackPositionChanged(object sender, PlaybackEngine.PositionChangedEventArgs e)
        {
            Async.DoOnMain(() =>
            {
                var duration = e.Media.Duration;
                var position = e.Position;
                var remaining = TimeSpan.FromSeconds(Math.Ceiling(duration.TotalSeconds) - position.TotalSeconds);

                elapsedTimeLabel.Text = position.ToString("m':'ss");
                remainingTimeLabel.Text = "-" + remaining.ToString("m':'ss");
                seekSlider.Value = (float)(position.TotalSeconds / duration.TotalSeconds);
            });
        }

        private void OnOutputVolumeChanged(object sender, OutputVolumeChangedEventArgs e)
        {
            Async.DoOnMain(() =>
            {
                // Compares in whole percent, so 0.504 and 0.50 both give 50 and no update happens.
                // The handler is detached around the assignment so a change from outside does not
                // loop back into SetOutputVolumeAsync.
                if ((int)(e.NewVolume * 100f) != (int)(volumeSlider.Value * 100f))
                {
                    volumeSlider.ValueChanged -= OnVolumeSliderValueChanged;
                    volumeSlider.Value = e.NewVolume;
                    volumeSlider.ValueChanged += OnVolumeSliderValueChanged;
                }
            });
        }

        /// <summary>
        /// Shows or hides the settings button and updates the seek slider when debug mode changes.
        /// </summary>
        private void OnDebugModeChanged(object sender, EventArgs e)
        {
            settingsButton.IsHidden = !Application.DebugModeEnabled;
            BindSeekSlider();
        }

        #endregion

        #region Control Event Handlers

        /// <summary>
        /// With no playlist, it builds a play-all playlist from the library and starts it, showing
        /// the overlay and fading it after 1 s. An empty library opens an alert instead. With a
        /// playlist, it toggles playback, records the interaction time and shows the overlay, and
        /// fades the overlay after 1 s only if playback is now running, so a pause leaves it
        /// visible.
        /// </summary>
        private void OnPlayPauseButtonActioned(object sender, EventArgs e)
        {
            if (PlaybackEngine.Instance.CurrentPlaylist == null)
            {
                var playAllPlaylist = MediaLibrary.CreatePlayAllPlaylist();
                var items = playAllPlaylist.Items;

                if (items.Count > 0)
                {
                    var nowPlayingPlaylist = new NowPlayingPlaylist(playAllPlaylist.Name, items, false, true, true);
                    PlaybackEngine.Instance.SetPlaylist(nowPlayingPlaylist, null, true, false);

                    TogglePlayPauseOverlay(true);
                    Async.DoAfter(1d, () => TogglePlayPauseOverlay(false));
                    return;
                }

                new Alert()
                {
                    Title = Strings.PlaybackNoMediaAlertTitle,
                    Message = Strings.PlaybackNoMediaAlertMessage,
                    PrimaryButton = (Alert.Button)Strings.OKButtonLabel
                }.Open(this);
                return;
            }

            PlaybackEngine.Instance.TogglePlayPause();
            PlaybackEngine.Instance.SetLastUserInteraction();

            TogglePlayPauseOverlay(true);

            if (PlaybackEngine.Instance.IsPlaying)
            {
                Async.DoAfter(1d, () => TogglePlayPauseOverlay(false));
            }
        }

        /// <summary>
        /// Outside kiosk mode a tap on the overlay acts like the play/pause button. In kiosk mode
        /// it counts toward the exit sequence.
        /// </summary>
        private void OnPlayPauseOverlayActioned(object sender, EventArgs e)
        {
            if (!isInKioskMode)
            {
                OnPlayPauseButtonActioned(sender, e);
                return;
            }

            HandleOverlayBackdoorKnock();
        }

        private void OnPreviousButtonActioned(object sender, EventArgs e)
        {
            // Ignores taps within 250 ms of the last recorded interaction, which play/pause, next,
            // previous and block all update. A next at t followed by a previous at t+200 ms is
            // dropped. The overlay hides at once, with no fade.
            if ((DateTimeOffset.Now - PlaybackEngine.Instance.LastUserInteractionTimestamp).TotalMilliseconds > 250d)
            {
                PlaybackEngine.Instance.Previous();
                PlaybackEngine.Instance.SetLastUserInteraction();
                TogglePlayPauseOverlay(false, false);
            }
        }

        private void OnNextButtonActioned(object sender, EventArgs e)
        {
            if ((DateTimeOffset.Now - PlaybackEngine.Instance.LastUserInteractionTimestamp).TotalMilliseconds > 250d)
            {
                PlaybackEngine.Instance.Next();
                PlaybackEngine.Instance.SetLastUserInteraction();
                TogglePlayPauseOverlay(false, false);
            }
        }

        private void OnSeekSliderValueChanged(object sender, SliderValueChangedEventArgs e)
        {
            if (e.IsFromUserInteraction)
            {
                // e.Value is the slider's 0-to-1 fraction, the same scale
                // OnPlaybackPositionChanged writes.
                PlaybackEngine.Instance.Seek(e.Value);
            }
        }

        private void OnRepeatButtonActioned(object sender, EventArgs e)
        {
            // The persisted setting is flipped first and then copied to the engine, so the two
            // cannot disagree after a tap.
            Settings.RepeatEnabled = !Settings.RepeatEnabled;
            PlaybackEngine.Instance.IsRepeatEnabled = Settings.RepeatEnabled;
            repeatButton.Image = Settings.RepeatEnabled ? repeatImageHighlighted : repeatImage;
        }

        private void OnShuffleButtonActioned(object sender, EventArgs e)
        {
            // Same order as repeat: setting first, then engine, then icon.
            Settings.ShuffleEnabled = !Settings.ShuffleEnabled;
            PlaybackEngine.Instance.IsShuffleEnabled = Settings.ShuffleEnabled;
            shuffleButton.Image = Settings.ShuffleEnabled ? shuffleImageHighlighted : shuffleImage;
        }

        private void OnFavouriteButtonActioned(object sender, EventArgs e)
        {
            // Only songs can be favourited. wasFavourite is read before the change, so the icon
            // and text colour flip to the opposite of the old state.
            if (PlaybackEngine.Instance.CurrentMedia is ISong song)
            {
                var favourites = FavouritesPlaylist.Instance;
                var wasFavourite = favourites.ContainsItem(song);

                if (!wasFavourite)
                {
                    favourites.AddItems(new IAudioMedia[] { song });
                    Analytics.TrackSongFavourite(song);

                    new Alert()
                    {
                        Title = Strings.PlaybackFavouriteAddedAlertTitle,
                        Message = Strings.PlaybackFavouriteAddedAlertMessage,
                        PrimaryButton = (Alert.Button)Strings.OKButtonLabel
                    }.Open(this);
                }
                else
                {
                    favourites.RemoveItems(new IAudioMedia[] { song });

                    new Alert()
                    {
                        Title = Strings.PlaybackFavouriteRemovedAlertTitle,
                        Message = Strings.PlaybackFavouriteRemovedAlertMessage,
                        PrimaryButton = (Alert.Button)Strings.OKButtonLabel
                    }.Open(this);
                }

                favouriteButton.Icon = wasFavourite ? favouriteImage : favouriteImageHighlighted;
                favouriteButton.TextColour = wasFavourite ? favouriteTextColour : favouriteTextColourHighlighted;
            }
        }

        /// <summary>
        /// Only songs can be blocked. Playback moves to the next item before the song is removed
        /// from the current playlist, then the song is added to the skipped list and taken out of
        /// favourites. Unlike previous and next, there is no 250 ms check here.
        /// </summary>
        private void OnBlockButtonActioned(object sender, EventArgs e)
        {
            if (PlaybackEngine.Instance.CurrentMedia is ISong song)
            {
                var songs = new IAudioMedia[] { song };

                PlaybackEngine.Instance.Next();
                PlaybackEngine.Instance.SetLastUserInteraction();
                PlaybackEngine.Instance.CurrentPlaylist.Items.Remove(song);

                SkippedPlaylist.Instance.AddItems(songs);
                FavouritesPlaylist.Instance.RemoveItems(songs);

                Analytics.TrackSongBlock(song);

                new Alert()
                {
                    Title = Strings.PlaybackSkipAddedAlertTitle,
                    Message = Strings.PlaybackSkipAddedAlertMessage,
                    PrimaryButton = (Alert.Button)Strings.OKButtonLabel
                }.Open(this);
            }
        }

        private void OnVolumeSliderValueChanged(object sender, SliderValueChangedEventArgs e)
        {
            // Runs off the UI thread and writes only when the value differs at a precision of
            // 1/1000. For example, 0.4567 and 0.4561 both give 456, so no write happens.
            Task.Run(async () =>
            {
                var currentVolume = await AudioIO.GetOutputVolumeAsync();

                if ((int)(e.Value * 1000f) != (int)(currentVolume * 1000f))
                {
                    await AudioIO.SetOutputVolumeAsync(e.Value);
                }
            });
        }

        /// <summary>
        /// On the first tap it creates the compressor labels, sliders and switch, each slider wired
        /// to the shared handler, and then builds the flyout that places them. Every tap reloads
        /// the switch, the slider positions and the labels from the engine before opening the
        /// flyout.
        /// </summary>
        private void OnSettingsButtonActioned(object sender, EventArgs e)
        {
            if (!settingsViewCreated)
            {
                compressorOnOffLabel = this.CreateView<Label>(view =>
                {
                    view.Font = BrandFont.ProximaNovaBold(18f);
                    view.Text = Strings.PlaybackSettingsCompressorOnOffLabel;
                });

                compressorOnOffSwitch = this.CreateView<ToggleSwitch>(view =>
                {
                    view.ValueChanged += OnCompressorOnOffSwitchValueChanged;
                });

                compressorThresholdLabel = this.CreateView<Label>(null);
                compressorThresholdSlider = this.CreateView<ISlider>(view =>
                {
                    view.ValueChanged += OnCompressorSliderValueChanged;
                });

                compressorRatioLabel = this.CreateView<Label>(null);
                compressorRatioSlider = this.CreateView<ISlider>(view =>
                {
                    view.ValueChanged += OnCompressorSliderValueChanged;
                });

                compressorAttackLabel = this.CreateView<Label>(null);
                compressorAttackSlider = this.CreateView<ISlider>(view =>
                {
                    view.ValueChanged += OnCompressorSliderValueChanged;
                });

                compressorReleaseLabel = this.CreateView<Label>(null);
                compressorReleaseSlider = this.CreateView<ISlider>(view =>
                {
                    view.ValueChanged += OnCompressorSliderValueChanged;
                });

                compressorOutputGainLabel = this.CreateView<Label>(null);
                compressorOutputGainSlider = this.CreateView<ISlider>(view =>
                {
                    view.ValueChanged += OnCompressorSliderValueChanged;
                });

                CreateSettingsView();
                settingsViewCreated = true;
            }

            BindSettingsControls(PlaybackEngine.Instance.Compressor.Active);

            compressorThresholdSlider.Value = PlaybackEngine.Instance.Compressor.GetValue(CompressorSetting.Threshold);
            compressorRatioSlider.Value = PlaybackEngine.Instance.Compressor.GetValue(CompressorSetting.Ratio);
            compressorAttackSlider.Value = PlaybackEngine.Instance.Compressor.GetValue(CompressorSetting.Attack);
            compressorReleaseSlider.Value = PlaybackEngine.Instance.Compressor.GetValue(CompressorSetting.Release);
            compressorOutputGainSlider.Value = PlaybackEngine.Instance.Compressor.GetValue(CompressorSetting.OutputGain);

            BindSettingValueLabel(CompressorSetting.Threshold);
            BindSettingValueLabel(CompressorSetting.Ratio);
            BindSettingValueLabel(CompressorSetting.Attack);
            BindSettingValueLabel(CompressorSetting.Release);
            BindSettingValueLabel(CompressorSetting.OutputGain);

            PresentSettings();
        }

        private void OnCompressorOnOffSwitchValueChanged(object sender, ToggleSwitchValueChangedEventArgs e)
        {
            if (e.IsFromUserInteraction)
            {
                // The engine, the persisted VolumeLevellingEnabled setting and the enabled state
                // of the controls all follow the user's toggle together.
                PlaybackEngine.Instance.Compressor.Active = e.On;
                Settings.VolumeLevellingEnabled = e.On;
                BindSettingsControlsNative(e.On);
            }
        }

        /// <summary>
        /// Maps the sender to its setting by reference, starting from Threshold. It then applies
        /// the slider's value to the engine and refreshes that setting's label.
        /// </summary>
        private void OnCompressorSliderValueChanged(object sender, SliderValueChangedEventArgs e)
        {
            if (e.IsFromUserInteraction)
            {
                var setting = CompressorSetting.Threshold;

                if (sender == compressorThresholdSlider)
                {
                    setting = CompressorSetting.Threshold;
                }

                if (sender == compressorRatioSlider)
                {
                    setting = CompressorSetting.Ratio;
                }

                if (sender == compressorAttackSlider)
                {
                    setting = CompressorSetting.Attack;
                }

                if (sender == compressorReleaseSlider)
                {
                    setting = CompressorSetting.Release;
                }

                if (sender == compressorOutputGainSlider)
                {
                    setting = CompressorSetting.OutputGain;
                }

                PlaybackEngine.Instance.Compressor.ApplyValue(setting, e.Value);
                BindSettingValueLabel(setting);
            }
        }

        #endregion

        #region Kiosk Mode

        private void OnScheduledTimeblockStarted(object sender, EventArgs e)
        {
            EnableKioskMode();
        }

        private void OnScheduledTimeblockEnded(object sender, EventArgs e)
        {
            DisableKioskMode();
        }

        /// <summary>
        /// The flag and the stopwatch change at once on the calling thread, and the view changes
        /// run on the main thread. The banner shows the timeblock's day, its start and its end. An
        /// end of 23:59:59 is shown as 00:00:00, so a Monday block from 09:00:00 to 23:59:59 reads
        /// " ⓘ Monday 09:00:00 – 00:00:00". Previous, next, shuffle and repeat are disabled.
        /// </summary>
        private void EnableKioskMode()
        {
            isInKioskMode = true;
            kioskModeBackdoorStopwatch.Start();

            Async.DoOnMain(() =>
            {
                DisableBackButtonNative();

                previousButton.IsEnabled = false;
                nextButton.IsEnabled = false;
                kioskModeLabel.IsHidden = false;

                var dayOfWeek = PlaybackEngine.Instance.ActiveTimeblock.DayOfWeek.ToString();
                var from = PlaybackEngine.Instance.ActiveTimeblock.From.ToString();
                var to = PlaybackEngine.Instance.ActiveTimeblock.To;

                string until;
                if (to.Hours == 23 && to.Minutes == 59 && to.Seconds == 59)
                {
                    until = "00:00:00";
                }
                else
                {
                    until = to.ToString();
                }

                kioskModeLabel.Text = $" ⓘ {dayOfWeek} {from} – {until}";

                shuffleButton.IsEnabled = false;
                repeatButton.IsEnabled = false;

                EnableKioskModeNative();
            });
        }

        /// <summary>
        /// Clears the flag and zeroes the stopwatch, then on the main thread re-enables the
        /// buttons, hides the banner and shrinks its row to 0.
        /// </summary>
        private void DisableKioskMode()
        {
            isInKioskMode = false;
            kioskModeBackdoorStopwatch.Reset();
            kioskModeBackdoorStopwatch.Stop();

            Async.DoOnMain(() =>
            {
                EnableBackButtonNative();

                previousButton.IsEnabled = true;
                nextButton.IsEnabled = true;
                kioskModeLabel.IsHidden = true;
                shuffleButton.IsEnabled = true;
                repeatButton.IsEnabled = true;

                DisableKioskModeNative();
            });
        }

        /// <summary>
        /// The alert is informational and can be dismissed.
        /// </summary>
        private void DisplayKioskModeAlert()
        {
            Async.DoOnMain(() =>
            {
                new Alert()
                {
                    Title = Strings.KioskModeAlertTitle,
                    Message = Strings.KioskModeAlertMessageInformational,
                    PrimaryButton = (Alert.Button)Strings.OKButtonLabel,
                    Cancellable = true
                }.Open(this);
            });
        }

        /// <summary>
        /// A knock within 500 ms of the previous one adds to the count, and any slower knock sets
        /// the count back to 0 and starts a new sequence. With taps at 1000, 1300, 1600, 1900, 2200
        /// and 2500 ms, the first resets the count to 0 and the next five raise it to 5, so six
        /// quick taps are needed. Reaching five clears the counters, leaves kiosk mode and
        /// dismisses the playback controller.
        /// </summary>
        private void HandleOverlayBackdoorKnock()
        {
            var elapsedMilliseconds = kioskModeBackdoorStopwatch.ElapsedMilliseconds;

            if (elapsedMilliseconds - millisecondsAtLastBackdoorKnock < 500L)
            {
                numberOfBackdoorKnocks++;
                millisecondsAtLastBackdoorKnock = elapsedMilliseconds;
                Log.Debug($"Knock: {numberOfBackdoorKnocks}");
            }
            else
            {
                numberOfBackdoorKnocks = 0;
                millisecondsAtLastBackdoorKnock = elapsedMilliseconds;
            }

            if (numberOfBackdoorKnocks >= 5)
            {
                Log.Debug("Backdoor opened!");

                numberOfBackdoorKnocks = 0;
                millisecondsAtLastBackdoorKnock = 0;

                DisableKioskMode();
                DismissModalPlaybackControllerNative();
            }
        }

        #endregion
    }
}
