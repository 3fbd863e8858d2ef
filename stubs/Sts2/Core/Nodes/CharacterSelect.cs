// Stand-in for the game's API: the character select screen, one button per character with its select icons.
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Models;
using MegaCrit.Sts2.Core.Nodes.Audio;

namespace MegaCrit.Sts2.Core.Nodes.Screens.CharacterSelect;

public partial class NCharacterSelectButton : BaseButton
{
    public CharacterModel Character { get; init; } = null!;
    public bool IsRandom { get; init; }
    public Texture2D? Icon => GetNode<TextureRect>("Icon").Texture;
    public Texture2D? LockedIcon => GetNode<TextureRect>("LockedIcon").Texture;
}

public partial class NCharacterSelectScreen : Control
{
    public CharacterModel? SelectedCharacter { get; private set; }
    public IEnumerable<NCharacterSelectButton> Buttons => GetChildren().OfType<NCharacterSelectButton>();

    public override void _Ready()
    {
        foreach (var character in ModelDb.AllCharacters)
        {
            var button = new NCharacterSelectButton { Name = character.Id.Entry, Character = character };
            button.AddChild(new TextureRect { Name = "Icon", Texture = character.CharacterSelectIcon });
            button.AddChild(new TextureRect { Name = "LockedIcon", Texture = character.CharacterSelectLockedIcon, Visible = false });
            button.Pressed += () => SelectCharacter(button, button.Character);
            AddChild(button);
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void SelectCharacter(NCharacterSelectButton charSelectButton, CharacterModel characterModel)
    {
        SelectedCharacter = characterModel;
        NAudioManager.Instance.PlayOneShot(characterModel.CharacterSelectSfx);
    }
}
