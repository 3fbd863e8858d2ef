/*
 * Base for mod relics whose icon resource paths all come from the single asset name a subclass
 * passes to the constructor.
 */
using MegaCrit.Sts2.Core.Models;

namespace RyoshuMod;

public abstract class RyoshuRelic : RelicModel
{
    private readonly string _assetName;

    protected RyoshuRelic(string assetName)
    {
        _assetName = assetName;
    }

    public override string PackedIconPath => $"res://images/relics/{_assetName}.png";

    protected override string PackedIconOutlinePath => $"res://images/relics/outline/{_assetName}.png";

    /// <summary>
    /// The large icon reuses the packed icon image rather than a separate file.
    /// </summary>
    protected override string BigIconPath => PackedIconPath;
}
