using System;

namespace StrikeCore
{
    /// <summary>
    /// Add attribute to preserve from code stripping class,
    /// intended for usage with reflection only.
    /// </summary>
    public class PreserveAttribute : Attribute
    {
    }
}
