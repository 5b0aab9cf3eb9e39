using System.Collections.Generic;

/// <summary>
/// Switches for features that can be turned off without a new build. GameManager holds one; every
/// feature starts enabled.
/// </summary>
public class FeatureGates
{
    public enum FeatureType
    {
        LIFE_LIFTER_PURCHASE,
    }

    private readonly HashSet<FeatureType> _disabledFeatures = new HashSet<FeatureType>();

    public FeatureGates()
    {
        EnableGuilds = true;
    }

    public bool EnableGuilds { get; private set; }

    public bool IsFeatureDisabled(FeatureType feature)
    {
        return _disabledFeatures.Contains(feature);
    }
}
