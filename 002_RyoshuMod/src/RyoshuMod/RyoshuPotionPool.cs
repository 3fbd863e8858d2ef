/*
 * Potion pool for the character that contains no potions. It supplies the colorless energy color
 * name and a fixed outline color for the lab.
 */
using System;
using System.Collections.Generic;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Models.Potions;

namespace RyoshuMod;

public sealed class RyoshuPotionPool : PotionPoolModel
{
    public override string EnergyColorName => "colorless";

    public override Color LabOutlineColor => new("9E68FF");

    protected override IEnumerable<PotionModel> GenerateAllPotions()
    {
        return Array.Empty<PotionModel>();
    }
}
