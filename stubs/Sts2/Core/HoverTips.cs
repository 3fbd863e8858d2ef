// Stand-in for the game's API: hover tips and the node that shows them.
using Godot;
using MegaCrit.Sts2.Core.Localization;

namespace MegaCrit.Sts2.Core.HoverTips
{
    public interface IHoverTip
    {
        string Title { get; }
        string Description { get; }
    }

    public class HoverTip : IHoverTip
    {
        public HoverTip(LocString title, LocString description)
        {
            Title = title.GetFormattedText();
            Description = description.GetFormattedText();
        }

        public string Title { get; }
        public string Description { get; }
    }
}

namespace MegaCrit.Sts2.Core.Nodes.HoverTips
{
    using MegaCrit.Sts2.Core.HoverTips;

    /// <summary>A shown set of hover tips, one per owner control: a panel of title and description labels.</summary>
    public partial class NHoverTipSet : VBoxContainer
    {
        private static readonly Dictionary<Control, NHoverTipSet> Shown = new();

        public static NHoverTipSet CreateAndShow(Control owner, IHoverTip hoverTip)
        {
            Remove(owner);
            var set = new NHoverTipSet { Name = "HoverTipSet", MouseFilter = MouseFilterEnum.Ignore };
            set.AddChild(new Label { Name = "Title", Text = hoverTip.Title });
            set.AddChild(new Label { Name = "Description", Text = hoverTip.Description });
            owner.AddChild(set);
            Shown[owner] = set;
            return set;
        }

        public static void Remove(Control owner)
        {
            if (Shown.Remove(owner, out var set) && IsInstanceValid(set)) set.QueueFree();
        }
    }
}
