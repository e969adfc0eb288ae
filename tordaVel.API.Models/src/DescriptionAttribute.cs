/*
 * Attaches a description string to fields only. It trims surrounding whitespace and keeps a null
 * argument as null.
 */
using System;

namespace tordaVel.API.Models
{
    [AttributeUsage(AttributeTargets.Field)]
    public class DescriptionAttribute : Attribute
    {
        public DescriptionAttribute(string description)
        {
            Description = description?.Trim();
        }

        public string Description { get; }
    }
}
