// Stand-in for the game's API: the card library screen with its pool filters (one per character of its scene).
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Models.Characters;
using MegaCrit.Sts2.Core.Nodes.Cards;

namespace MegaCrit.Sts2.Core.Nodes.Screens.CardLibrary;

public partial class NCardPoolFilter : BaseButton
{
    public static class SignalName
    {
        public static readonly StringName Toggled = "Toggled";
    }

    public bool IsSelected { get; set; }
    public Texture2D? Icon => GetNode<TextureRect>("Image").Texture;

    public override void _Pressed() => Toggle();

    public void Toggle()
    {
        IsSelected = !IsSelected;
        EmitSignal(SignalName.Toggled, this);
    }
}

public partial class NCardLibrary : Control
{
    private readonly Dictionary<CharacterModel, NCardPoolFilter> _cardPoolFilters = new();
    private readonly Dictionary<NCardPoolFilter, Func<CardModel, bool>> _poolFilters = new();
    private readonly GridContainer _filters = new() { Name = "PoolFilters" };
    private readonly GridContainer _grid = new() { Name = "Cards" };

    public NCardLibrary()
    {
        var vbox = new VBoxContainer { Name = "TopVBox" };
        vbox.AddChild(_filters);
        var margin = new MarginContainer { Name = "MarginContainer" };
        margin.AddChild(vbox);
        var sidebar = new VBoxContainer { Name = "Sidebar" };
        sidebar.AddChild(margin);
        AddChild(sidebar);
        AddChild(_grid);
    }

    public IReadOnlyDictionary<CharacterModel, NCardPoolFilter> CardPoolFilters => _cardPoolFilters;
    public IEnumerable<NCard> ShownCards => _grid.GetChildren().Cast<NCard>();

    public override void _Ready()
    {
        foreach (var character in new CharacterModel[] { ModelDb.Character<Ironclad>(), ModelDb.Character<Defect>() })
        {
            var filter = GD.Load<PackedScene>("res://scenes/screens/card_library/library_pool_toggle.tscn").Instantiate<NCardPoolFilter>();
            filter.Name = character.Id.Entry + "Pool";
            filter.GetNode<TextureRect>("Image").Texture = character.IconTexture;
            _filters.AddChild(filter);
            _cardPoolFilters[character] = filter;
            var pool = character.CardPool;
            _poolFilters[filter] = c => c.Pool == pool;
            filter.Connect(NCardPoolFilter.SignalName.Toggled, Callable.From(ApplyFilters));
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void OnSubmenuOpened()
    {
        foreach (var f in _poolFilters.Keys) f.IsSelected = false;
        ApplyFilters();
    }

    private void ApplyFilters()
    {
        var selected = _poolFilters.Where(kv => kv.Key.IsSelected).Select(kv => kv.Value).ToList();
        foreach (var c in _grid.GetChildren()) c.Free();
        foreach (var card in ModelDb.AllCardPools.SelectMany(p => p.AllCards).Distinct().Where(c => c.ShouldShowInCardLibrary))
            if (selected.Count == 0 || selected.Any(f => f(card)))
                _grid.AddChild(new NCard { Model = card });
    }
}
