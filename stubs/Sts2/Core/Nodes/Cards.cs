// Stand-in for the game's API: the card node that shows a card's portrait, and the hand that fans card nodes out.
using System.Runtime.CompilerServices;
using Godot;
using MegaCrit.Sts2.Core.Helpers;
using MegaCrit.Sts2.Core.Models;

namespace MegaCrit.Sts2.Core.Nodes.Cards
{
    public partial class NCard : Control
    {
        private readonly TextureRect _portrait = new() { Name = "Portrait" };
        private CardModel? _model;

        public NCard() => AddChild(_portrait);

        public float RotationDegrees { get; set; }
        public Texture2D? PortraitTexture => _portrait.Texture;

        public CardModel? Model
        {
            get => _model;
            set { _model = value; Reload(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Reload() => _portrait.Texture = _model?.Portrait;
    }
}

namespace MegaCrit.Sts2.Core.Nodes.Combat
{
    using MegaCrit.Sts2.Core.Nodes.Cards;

    public partial class NPlayerHand : Control
    {
        public IReadOnlyList<NCard> Arrange(IReadOnlyList<CardModel> cards)
        {
            foreach (var c in GetChildren()) c.Free();
            for (int i = 0; i < cards.Count; i++)
                AddChild(new NCard { Model = cards[i], Position = HandPosHelper.GetPosition(cards.Count, i), RotationDegrees = HandPosHelper.GetAngle(cards.Count, i) });
            return GetChildren().Cast<NCard>().ToList();
        }
    }
}
