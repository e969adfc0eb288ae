/*
 * Models an optional lower and upper BPM bound with an optional name. Parse reads the text forms
 * "<150", "150-200" and "200<", and Description writes the same forms back. Parse throws on bad
 * input; TryParse turns any exception into false.
 */
using System;
using Newtonsoft.Json;

namespace tordaVel.API.Models
{
    /// <summary>
    /// Represents a BPM range that a playlist might have.
    /// </summary>
    public class BPMRange
    {
        public BPMRange() { }

        public BPMRange(int? minimum, int? maximum)
        {
            Minimum = minimum;
            Maximum = maximum;
        }

        public BPMRange(string name, int? minimum, int? maximum)
        {
            Name = name;
            Minimum = minimum;
            Maximum = maximum;
        }
        
        [JsonProperty("name"), VisibleTo(AppType.Admin)]
        public string Name { get; set; }

        [JsonProperty("description"), VisibleTo(AppType.Admin)]
        public string Description
        {
            get
            {
                string name = String.IsNullOrEmpty(Name) ? String.Empty : Name + ": ";
                // Min 130 with Max 150 gives "130-150", only Min 200 gives "200<", only Max 60
                // gives "<60", and neither gives "<<"; a Name of "Chill" adds the prefix "Chill:
                // ".
                string minimum = Minimum.HasValue ? Maximum.HasValue ? Minimum.Value.ToString() + '-' : Minimum.Value.ToString() : "<";
                string maximum = Maximum.HasValue ? Maximum.Value.ToString() : "<";
                return name + minimum + maximum;
            }
        }

        [JsonProperty("minimum"), VisibleTo(AppType.Admin)]
        public int? Minimum { get; set; }

        [JsonProperty("maximum"), VisibleTo(AppType.Admin)]
        public int? Maximum { get; set; }
        
        /// <summary>
        /// Parses a string containing BPM in a <seealso cref="BPMRange"/>
        /// </summary>
        /// <exception cref="ArgumentException">Thrown when BPM range is not in the correct format as above.</exception>
        /// <param name="bpmRangeString">
        /// String that contains a BPM range.
        /// Must be of the formats: &lt;150, 150-200, 200&lt; etc.
        /// </param>
        public static BPMRange Parse(string bpmRangeString)
        {
            BPMRange bpmRange = new BPMRange();
            // Empty entries are dropped, so "<150" gives one part and "150-200" two, a lone "-"
            // gives none and "1-2-3" three, and the last two are rejected; "-5-10" reads as 5 to
            // 10.
            string[] bpmParts = bpmRangeString.Split('-', StringSplitOptions.RemoveEmptyEntries);
            if (bpmParts.Length == 0 || bpmParts.Length > 2)
                throw new ArgumentException("Input string not in correct format. Must be like <60, 130-150, 200< etc.");
            if (bpmParts.Length == 1)
            {
                // A single part needs '<' at one edge, so a bare "150" is rejected; "<150<" sets
                // both bounds to 150.
                if (!bpmRangeString.StartsWith("<") && !bpmRangeString.EndsWith("<"))
                    throw new ArgumentException("Input string not in correct format. Must be like <60, 130-150, 200< etc.");
                if (bpmRangeString.StartsWith("<")) bpmRange.Maximum = Int32.Parse(bpmParts[0].Trim('<'));
                if (bpmRangeString.EndsWith("<")) bpmRange.Minimum = Int32.Parse(bpmParts[0].Trim('<'));
            }
            if (bpmParts.Length == 2)
            {
                // Only whitespace is trimmed here, so "<1-2" throws FormatException from
                // Int32.Parse, not ArgumentException.
                bpmRange.Minimum = Int32.Parse(bpmParts[0].Trim());
                bpmRange.Maximum = Int32.Parse(bpmParts[1].Trim());
            }
            return bpmRange;
        }

        public static bool TryParse(string bpmRangeString, out BPMRange bpmRange)
        {
            // On failure the out value stays this empty range with both bounds null, not null; any
            // exception from Parse, including a null input, gives false.
            bpmRange = new BPMRange();
            try
            {
                bpmRange = BPMRange.Parse(bpmRangeString);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
    }
}
