/*
 * A settable pair of completed and total amounts for a numeric struct type, giving the completed
 * share as a 0–1 ratio or 0–100 percentage.
 */
using System;

namespace tordaVel.Player
{
    public struct ProgressInfo<T> where T : struct, IConvertible
    {
        public ProgressInfo(T completed, T total)
        {
            Completed = completed;
            Total = total;
        }

        public T Completed { get; set; }
        public T Total { get; set; }

        public float RatioComplete
        {
            get
            {
                // dynamic makes the comparison and float casts resolve for T at run time; a total
                // of zero or less gives 0, and 150 of 100 is clamped to 1.
                dynamic total = Total;
                dynamic completed = Completed;
                if (total <= 0) return 0;

                return ((float)completed / (float)total).Clamp(0, 1);
            }
        }

        public float PercentComplete=> (RatioComplete * 100).Clamp(0, 100);
    }
}
