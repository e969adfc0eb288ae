/*
 * Turns fade-in, fade-out and track lengths in seconds into up to three linear volume segments: an
 * optional rise from 0, a steady stretch at the default volume, and an optional fall to 0 at the
 * end. VolumeAtPosition and IsFadingOut scan those segments for the one covering a position. The
 * player's computed length is preferred over the estimate, and Rebind rebuilds the segments when
 * that length changes.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace tordaVel.Player.Audio
{
    public class VolumeRampManager
    {
        float defaultVolume;
        double fadeInDuration;
        double fadeOutDuration;
        double playerCalculatedTrackDuration;
        double estimatedTrackDuration;

        /// <summary>
        /// Rebuilt from scratch by each Bind, in the order steady, fade-in, fade-out; lookups take
        /// the first segment that covers a position.
        /// </summary>
        readonly List<Ramp> ramps = new List<Ramp>();

        public VolumeRampManager(float defaultVolume, double fadeInDuration, double fadeOutDuration, double playerCalculatedTrackDuration, double estimatedTrackDuration)
        {
            this.defaultVolume = defaultVolume;
            this.fadeInDuration = fadeInDuration;
            this.fadeOutDuration = fadeOutDuration;
            this.playerCalculatedTrackDuration = playerCalculatedTrackDuration;
            this.estimatedTrackDuration = estimatedTrackDuration;

            Bind();
        }

        /// <summary>
        /// With a length of 200, a fade-in of 5 and a fade-out of 10, this gives a fade-in over
        /// 0–5, a steady volume over 5–190 (200 - 5 - 10 = 185 seconds) and a fade-out over
        /// 190–200.
        /// </summary>
        void Bind()
        {
            ramps.Clear();
            // A non-positive player length falls back to the estimate.
            double effectiveTrackDuration = playerCalculatedTrackDuration > 0 ? playerCalculatedTrackDuration : estimatedTrackDuration;
            bool isAnyFadeInNecessary = fadeInDuration > 0;
            bool isAnyFadeOutNecessary = fadeOutDuration > 0;

            // The initial ramp: steady volume at the beginning of the track.
            var rampDefault = new Ramp
            {
                StartVolume = defaultVolume,
                EndVolume = defaultVolume,
                StartTime = 0,
                Duration = effectiveTrackDuration
            };

            // Ramp.Empty is the all-default struct and serves only as a placeholder; the flags
            // below decide which segments are added.
            Ramp rampFadeIn = Ramp.Empty;
            Ramp rampFadeOut = Ramp.Empty;

            if (isAnyFadeInNecessary)
            {
                rampFadeIn = new Ramp
                {
                    StartVolume = 0,
                    EndVolume = defaultVolume,
                    StartTime = 0,
                    Duration = fadeInDuration
                };

                // Reduce the duration of the default ramp to accommodate this.
                rampDefault.StartTime = fadeInDuration;
                rampDefault.Duration -= fadeInDuration;
            }

            if (isAnyFadeOutNecessary)
            {
                // The fade-out is anchored to the end of the effective length, so it moves
                // whenever Rebind changes that length.
                rampFadeOut = new Ramp
                {
                    StartVolume = defaultVolume,
                    EndVolume = 0,
                    StartTime = effectiveTrackDuration - fadeOutDuration,
                    Duration = fadeOutDuration
                };

                // Reduce the duration of the default ramp to accommodate this.
                rampDefault.Duration -= fadeOutDuration;
            }

            // Ramp is a struct, so rampDefault must be fully adjusted before it is added; changing
            // it after Add would alter only the local copy.
            ramps.Add(rampDefault);
            if (isAnyFadeInNecessary) ramps.Add(rampFadeIn);
            if (isAnyFadeOutNecessary) ramps.Add(rampFadeOut);
        }

        public void Rebind(double playerCalculatedTrackDuration)
        {
            this.playerCalculatedTrackDuration = playerCalculatedTrackDuration;
            Bind();
        }

        /// <summary>
        /// Positions that are negative, or at or past the effective end, fall outside every segment
        /// and also get the fallback of 1, because segment ends are exclusive.
        /// </summary>
        public float VolumeAtPosition(double position)
        {
            // Default volume for this method when this object hasn't bound to any ramp yet.
            for (int i = 0; i < ramps.Count; i++)
            {
                var ramp = ramps[i];
                if (ramp.EncompassesPosition(position))
                    return ramp.VolumeAtPosition(position);
            }
            return 1;
        }


        /// <summary>
        /// Only a segment whose volume falls counts; with a positive default volume, that is the
        /// fade-out alone.
        /// </summary>
        public bool IsFadingOut(double position)
        {
            for (int i = 0; i < ramps.Count; i++)
            {
                var ramp = ramps[i];
                if (ramp.EncompassesPosition(position) && ramp.EndVolume < ramp.StartVolume)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Finds segments by their volume pattern rather than their place in the list: flat for
        /// steady, starting at 0 for fade-in, ending at 0 for fade-out. Bind always adds the steady
        /// segment, so rampDefault always has a value.
        /// </summary>
        public void LogSummary(ILogger log)
        {
            log.Info("Volume ramps applied:");
            Ramp? rampDefault = ramps.Where(i => i.StartVolume == i.EndVolume).Cast<Ramp?>().FirstOrDefault();
            Ramp? rampFadeIn = ramps.Where(i => i.StartVolume == 0 && i.EndVolume != 0).Cast<Ramp?>().FirstOrDefault();
            Ramp? rampFadeOut = ramps.Where(i => i.StartVolume != 0 && i.EndVolume == 0).Cast<Ramp?>().FirstOrDefault();

            if (rampFadeIn != null) log.Info($"\tFade in from {rampFadeIn.Value.StartVolume} to {rampFadeIn.Value.EndVolume}, from {rampFadeIn.Value.StartTime}->{ rampFadeIn.Value.Duration} seconds");
            log.Info($"\tStable volume of {defaultVolume}, from {rampDefault.Value.StartTime}->{rampDefault.Value.StartTime + rampDefault.Value.Duration} seconds");
            if (rampFadeOut != null) log.Info($"\tFade out from {rampFadeOut.Value.StartVolume} to {rampFadeOut.Value.EndVolume}, from {rampFadeOut.Value.StartTime}->{playerCalculatedTrackDuration} seconds");
        }

        /// <summary>
        /// One linear segment: the volume moves from StartVolume to EndVolume over [StartTime,
        /// StartTime + Duration), with times in seconds.
        /// </summary>
        struct Ramp
        {
            public static Ramp Empty;

            public float StartVolume, EndVolume;
            public double StartTime, Duration;

            public bool EncompassesPosition(double position) => position >= StartTime && position < StartTime + Duration;

            public float VolumeAtPosition(double position)
            {
                // A simple linear calculation between the beginning and end values at any given position.

                if (EndVolume.IsSameVolume(StartVolume)) return StartVolume;

                var volume = Math.Abs(EndVolume - StartVolume);
                var positionDifference = position - StartTime;
                // A fade-out from 0.8 over 10 s starting at 190 gives |0.8 - 0.8 × 0.25| = 0.6 at
                // 192.5. For a fade-in from 0, the absolute value turns -0.8 × fraction into the
                // rising volume.
                return (float)Math.Abs(StartVolume - volume * (positionDifference / Duration));
            }
        }
    }
}
