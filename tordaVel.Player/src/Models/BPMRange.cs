/*
 * Sorts songs by tempo into named ranges, each with a start, an end and a song list that starts
 * empty. All builds one shared static list of thirteen ranges on its first read and returns that
 * same list on every later read, so callers that change it or its ranges' songs change it for
 * everyone.
 */
using System.Collections.Generic;

namespace tordaVel.Player.Models
{
    public class BPMRange
    {
        static readonly List<BPMRange> all = new List<BPMRange>();
        public static List<BPMRange> All
        {
            get
            {
                // The list is filled only while it is empty. Neighbouring ranges share a boundary:
                // 70 is the End of the first range and the Start of the second, so whether a tempo
                // of exactly 70 falls in one range or both depends on how callers compare.
                if (all.Count == 0)
                {
                    all.Add(new BPMRange("< 70 BPM", 0, 70));
                    all.Add(new BPMRange("70-80 BPM", 70, 80));
                    all.Add(new BPMRange("80-90 BPM", 80, 90));
                    all.Add(new BPMRange("90-100 BPM", 90, 100));
                    all.Add(new BPMRange("100-110 BPM", 100, 110));
                    all.Add(new BPMRange("110-120 BPM", 110, 120));
                    all.Add(new BPMRange("120-130 BPM", 120, 130));
                    all.Add(new BPMRange("130-140 BPM", 130, 140));
                    all.Add(new BPMRange("140-150 BPM", 140, 150));
                    all.Add(new BPMRange("150-160 BPM", 150, 160));
                    all.Add(new BPMRange("160-170 BPM", 160, 170));
                    all.Add(new BPMRange("170-180 BPM", 170, 180));
                    // With End at int.MaxValue, every tempo above 180 falls in this last range.
                    all.Add(new BPMRange("> 180 BPM", 180, int.MaxValue));
                }

                return all;
            }
        }

        public BPMRange(string name, int start, int end)
        {
            Name = name;
            Start = start;
            End = end;
            Songs = new List<ISong>();
        }

        public string Name { get; private set; }
        public int Start { get; private set; }
        public int End { get; private set; }
        public List<ISong> Songs { get; private set; }
    }
}
