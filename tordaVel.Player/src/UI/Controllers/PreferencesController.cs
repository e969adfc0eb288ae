/*
 * Builds a settings screen with three list sections: a crossfade toggle plus a duration slider, a
 * volume-levelling toggle, and one selectable row per configured audio compressor preset.
 * ViewDidLoadShared creates the toggles, the slider and its labels once and keeps them in fields.
 * The list binder methods then hand those same controls to rows as the list binds them, and the
 * slider row gets a three-column WPF grid. Control events write straight to Settings, and the
 * volume-levelling toggle and preset taps also push values into the playback engine's compressor.
 * ViewDidUnloadShared detaches the handlers that load attached.
 */
using tordaVel.Player.Audio;
using tordaVel.Player.Models;
using tordaVel.Player.UI.Views;
using System;
using WelbeBex.Xplat.UI;
using WelbeBex.Xplat.UI.WPF;

namespace tordaVel.Player.UI.Controllers
{
    public class PreferencesController : ViewController, IListViewBinder
    {
        const int CrossFadeMinimumSeconds = 1;
        const int CrossFadeMaximumSeconds = 10;
        /// <summary>
        /// The slider works in 0..1, and this 9-second span maps it onto 1..10 seconds in both
        /// directions.
        /// </summary>
        const int CrossFadeRange = CrossFadeMaximumSeconds - CrossFadeMinimumSeconds;

        /// <summary>
        /// Section indexes used by every binder method below; together with the other two they must
        /// cover the three sections counted by GetSectionCount.
        /// </summary>
        private readonly int crossFadeSection = 0;
        private bool hasAdvertisements;
        private IListView settingsList;
        private ILabel crossFadeLabel;
        private IToggleSwitch crossFadeToggle;
        private ILabel crossFadeDurationMinLabel;
        private ILabel crossFadeDurationMaxLabel;
        private ISlider crossFadeDurationSlider;
        private ILabel volumeLevellingLabel;
        private IToggleSwitch volumeLevellingToggle;
        private readonly int volumeLevellingSection = 1;
        private readonly int compressorSettingsSection = 2;

        public PreferencesController()
        {
            Title = Strings.PreferencesControllerTitle;
            hasAdvertisements = Account.Configuration.HasAdvertisements;
        }

        public override void ViewDidLoadShared()
        {
            base.ViewDidLoadShared();
            View.BackgroundColour = BrandColour.LightGreyBackground;
            // Setting the binder hands section and row layout to this controller's IListViewBinder
            // methods.
            settingsList = this.CreateView<IListView>(view =>
            {
                view.Binder = this;
            });
            crossFadeLabel = this.CreateView<Label>(view =>
            {
                view.Font = BrandFont.ProximaNovaBold(18);
                view.Text = Strings.PreferencesCrossFadeToggleLabel;
            });
            // The toggles and slider are built here once, and BindRow attaches them to rows later,
            // so these fields must be set before the list binds any row.
            crossFadeToggle = this.CreateView<ToggleSwitch>(view =>
            {
                view.On = Settings.CrossFadingEnabled;
                view.ValueChanged += OnCrossFadeToggleValueChanged;
            });
            crossFadeDurationMinLabel = this.CreateView<Label>(view =>
            {
                view.Text = string.Format(Strings.PreferencesCrossfadeSliderMinMaxLabel, CrossFadeMinimumSeconds);
                view.Font = BrandFont.ProximaNovaBold(13);
            });
            crossFadeDurationMaxLabel = this.CreateView<Label>(view =>
            {
                view.Text = string.Format(Strings.PreferencesCrossfadeSliderMinMaxLabel, CrossFadeMaximumSeconds);
                view.Font = BrandFont.ProximaNovaBold(13);
                view.HorizontalGravity = HorizontalGravity.Right;
            });
            crossFadeDurationSlider = this.CreateView<ISlider>(view =>
            {
                // Worked example: a stored 4.5 s gives (4.5 - 1) / 9 ≈ 0.389, a stored 30 s clamps
                // to 10 and gives 1.0, and 0 s clamps to 1 and gives 0.
                var duration = Settings.CrossFadeDuration.TotalSeconds.Clamp(CrossFadeMinimumSeconds, CrossFadeMaximumSeconds);
                view.Value = (float)((duration - CrossFadeMinimumSeconds) / CrossFadeRange);
                view.ValueChanged += OnCrossFadeDurationValueChanged;
            });
            // Must run after the slider and both min/max labels exist, since it touches all three.
            SetCrossFadeDurationSliderEnabled(Settings.CrossFadingEnabled);

            volumeLevellingLabel = this.CreateView<Label>(view =>
            {
                view.Font = BrandFont.ProximaNovaBold(18);
                view.Text = Strings.PreferencesVolumeLevellingToggleLabel;
            });
            volumeLevellingToggle = this.CreateView<ToggleSwitch>(view =>
            {
                view.On = Settings.VolumeLevellingEnabled;
                view.ValueChanged += OnVolumeLevellingToggleValueChanged;
            });
        }

        public override void ViewDidLoadNative()
        {
            base.ViewDidLoadNative();
            // Adds the native list to the controller's container view; without this the list is
            // never shown.
            settingsList.AsNative<XListView>(view =>
            {
                view.BackgroundColour = Colour.Transparent;
                View.AsNative<XContainerView>().Children.Add(view);
            });
        }

        public override void ViewDidUnloadShared()
        {
            // Removes the handlers ViewDidLoadShared added, so the controls stop writing to
            // Settings after unload.
            crossFadeToggle.ValueChanged -= OnCrossFadeToggleValueChanged;
            crossFadeDurationSlider.ValueChanged -= OnCrossFadeDurationValueChanged;
            volumeLevellingToggle.ValueChanged -= OnVolumeLevellingToggleValueChanged;

            base.ViewDidUnloadShared();
        }

        private void OnCrossFadeToggleValueChanged(object sender, ToggleSwitchValueChangedEventArgs e)
        {
            Settings.CrossFadingEnabled = e.On;
            // Keeps the slider's enabled state in step with the toggle as the user flips it.
            SetCrossFadeDurationSliderEnabled(e.On);
            Log.Info("Crossfading preference set to " + (e.On ? "on" : "off") + ".");
        }

        private void OnCrossFadeDurationValueChanged(object sender, SliderValueChangedEventArgs e)
        {
            // Inverse of the load mapping: a slider value of 0.5 gives 0.5 * 9 + 1 = 5.5 seconds,
            // and the ends 0 and 1 give 1 and 10 seconds.
            var duration = TimeSpan.FromSeconds(e.Value * CrossFadeRange + CrossFadeMinimumSeconds);
            Settings.CrossFadeDuration = duration;
            Log.Info($"Crossfade interval preference set to {duration.TotalSeconds} seconds.");
        }

        private void OnVolumeLevellingToggleValueChanged(object sender, ToggleSwitchValueChangedEventArgs e)
        {
            Settings.VolumeLevellingEnabled = e.On;
            // Switches the live compressor at once, not only the stored preference.
            PlaybackEngine.Instance.Compressor.Active = e.On;
            Log.Info("Volume levelling preference set to " + (e.On ? "on" : "off") + ".");
        }

        private void SetCrossFadeDurationSliderEnabled(bool enabled)
        {
            // Only the slider stops taking input; the min/max labels are just dimmed to 20%
            // opacity.
            var alpha = enabled ? 1 : 0.2;
            crossFadeDurationSlider.AsNative<System.Windows.FrameworkElement>().IsEnabled = enabled;
            crossFadeDurationMinLabel.AsNative<System.Windows.FrameworkElement>().Opacity = alpha;
            crossFadeDurationMaxLabel.AsNative<System.Windows.FrameworkElement>().Opacity = alpha;
        }

        #region IListViewBinder

        /// <summary>
        /// Fixed at three, matching the three section index fields.
        /// </summary>
        public int GetSectionCount() => 3;

        public int GetRowCount(int section)
        {
            if (section == crossFadeSection)
            {
                return 2; // toggle + slider
            }
            else if (section == volumeLevellingSection)
            {
                return 1; // toggle
            }
            else if (section == compressorSettingsSection)
            {
                // One row per configured preset, and BindRow indexes the same array by row; an
                // empty array gives a section with no rows.
                return Settings.Configuration.AudioCompressorSettings.Length;
            }
            // Any index outside the three known sections gets no rows.
            return 0;
        }

        public int GetSectionHeaderHeight(int section)
        {
            if (section == compressorSettingsSection)
            {
                // The only section that shows header text gets the taller header.
                return 50;
            }
            return 30;
        }

        /// <summary>
        /// Every section gets the same styled header, whatever type is passed.
        /// </summary>
        public IListViewSectionHeader CreateSectionHeader(Type sectionHeaderType)
        {
            var sectionHeader = this.CreateView<IListViewSectionHeader>();
            sectionHeader.BackgroundColour = Colour.Transparent;
            sectionHeader.TextLabel.TextColour = BrandColour.MediumText;
            sectionHeader.TextLabel.Font = BrandFont.ProximaNovaRegular(13);
            sectionHeader.TextLabel.VerticalGravity = VerticalGravity.Bottom;
            sectionHeader.TextLabel.Padding = new EdgeInsets { Left = 15, Bottom = 8 };
            return sectionHeader;
        }

        /// <summary>
        /// Only the crossfade slider row (section 0, row 1) gets native content: an auto-width min
        /// label, a star-width slider filling the remaining width, and an auto-width max label.
        /// </summary>
        private void BindRowNative(RowPath rowPath, IListViewRow row)
        {
            if (rowPath.Section == crossFadeSection && rowPath.Row == 1)
            {
                row.CustomContentView.AsNative<XContainerView>(rowView =>
                {
                    var layout = new LayoutGrid();
                    rowView.Children.Add(layout);
                    crossFadeDurationMinLabel.AsNative<System.Windows.FrameworkElement>(view =>
                    {
                        view.Margin = new System.Windows.Thickness(15, 0, 5, 0);
                        // Each lambda adds its own column before placing its view, so the columns
                        // line up with the SetColumn indexes 0, 1 and 2.
                        layout.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto) });
                        System.Windows.Controls.Grid.SetColumn(view, 0);
                        layout.Children.Add(view);
                    });
                    crossFadeDurationSlider.AsNative<System.Windows.FrameworkElement>(view =>
                    {
                        view.VerticalAlignment = System.Windows.VerticalAlignment.Center;
                        layout.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Star) });
                        System.Windows.Controls.Grid.SetColumn(view, 1);
                        layout.Children.Add(view);
                    });
                    crossFadeDurationMaxLabel.AsNative<System.Windows.FrameworkElement>(view =>
                    {
                        view.Margin = new System.Windows.Thickness(5, 0, 15, 0);
                        layout.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = new System.Windows.GridLength(1, System.Windows.GridUnitType.Auto) });
                        System.Windows.Controls.Grid.SetColumn(view, 2);
                        layout.Children.Add(view);
                    });
                });
            }
        }

        public Type GetRowType(RowPath rowPath)
        {
            if (rowPath.Section == compressorSettingsSection)
            {
                // A separate row type lets CreateRow build preset rows apart from the plain toggle
                // rows.
                return typeof(AudioCompressorSettingsSelectorRow);
            }
            return typeof(IListViewRow);
        }

        public void BindSectionHeader(int section, IListViewSectionHeader sectionHeader)
        {
            if (section == compressorSettingsSection)
            {
                // Only the preset section has header text; the others get an empty label that
                // still takes the 30-unit height.
                sectionHeader.TextLabel.Text = Strings.PreferencesVolumeLevellingSettingsHeader.ToUpper();
            }
            else
            {
                sectionHeader.TextLabel.Text = "";
            }
        }

        public IListViewRow CreateRow(Type rowType)
        {
            if (rowType == typeof(AudioCompressorSettingsSelectorRow))
            {
                return this.CreateView<AudioCompressorSettingsSelectorRow>();
            }
            else
            {
                var row = this.CreateView<IListViewRow>();
                // The highlight colour matches the normal background, so tapping a toggle row
                // shows no highlight.
                row.HighlightedBackgroundColour = row.BackgroundColour;
                row.TextLabel.Font = BrandFont.ProximaNovaBold(18);
                row.TextLabel.TextColour = BrandColour.DarkText;
                return row;
            }
        }

        public void BindRow(RowPath rowPath, IListViewRow row)
        {
            if (rowPath.Section == crossFadeSection)
            {
                if (rowPath.Row == 0)
                {
                    row.TextLabel.Text = Strings.PreferencesCrossFadeToggleLabel;
                    // The shared toggle built at load becomes this row's accessory.
                    row.AccessoryView = crossFadeToggle;
                }
                else
                {
                    // The slider row carries no text; BindRowNative adds its content.
                    row.TextLabel.Text = "";
                }
            }
            else if (rowPath.Section == volumeLevellingSection)
            {
                row.TextLabel.Text = Strings.PreferencesVolumeLevellingToggleLabel;
                row.AccessoryView = volumeLevellingToggle;
            }
            else if (rowPath.Section == compressorSettingsSection)
            {
                // The cast holds because GetRowType gives AudioCompressorSettingsSelectorRow for
                // this section and CreateRow builds that type.
                var compressorRow = (AudioCompressorSettingsSelectorRow)row;
                compressorRow.Settings = Settings.Configuration.AudioCompressorSettings[rowPath.Row];
                // Marks the row selected when its preset key matches the stored key.
                compressorRow.IsCurrent = compressorRow.Settings.Key == Settings.AudioCompressorSettingsKey;
            }
            // Called for every row, but it only does work for the slider row.
            BindRowNative(rowPath, row);
        }

        public void OnRowActioned(RowPath rowPath)
        {
            if (rowPath.Section == compressorSettingsSection)
            {
                // Reads the preset from the bound row rather than from the configuration array.
                var row = (AudioCompressorSettingsSelectorRow)settingsList.GetRowAtPath(rowPath);
                var settings = row.Settings;
                // All five preset values go to the running compressor before the key is stored,
                // and BindRow later uses that stored key to mark rows current.
                PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Threshold, settings.Threshold);
                PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Ratio, settings.Ratio);
                PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Attack, settings.Attack);
                PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.Release, settings.Release);
                PlaybackEngine.Instance.Compressor.ApplyValue(CompressorSetting.OutputGain, settings.OutputGain);
                Settings.AudioCompressorSettingsKey = settings.Key;
                // Only rows on screen are updated here; rows bound later get IsCurrent from
                // BindRow through the stored key.
                var visibleRows = settingsList.VisibleRows;
                for (int i = 0; i < visibleRows.Count; i++)
                {
                    // Rows that are not preset rows give null here and are skipped.
                    var r = visibleRows[i] as AudioCompressorSettingsSelectorRow;
                    if (r != null)
                    {
                        r.IsCurrent = r.Settings.Key == settings.Key;
                    }
                }
            }
        }

        #endregion
    }
}
