/*
 * Treats two media items as equal when both are null or both have equal IDs, and hashes by ID with
 * null as 0, for ID-based LINQ lookups.
 */
using System.Collections.Generic;

namespace tordaVel.Player.Models
{
    public class IAudioMediaComparer : IEqualityComparer<IAudioMedia>
    {
        public bool Equals(IAudioMedia x, IAudioMedia y)
        {
            if(x == null && y == null)
            {
                return true;
            }

            return x != null && y != null && x.ID.Equals(y.ID);
        }

        public int GetHashCode(IAudioMedia obj)
        {
            if(obj == null)
            {
                return 0;
            }

            return obj.ID.GetHashCode();
        }
    }
}
