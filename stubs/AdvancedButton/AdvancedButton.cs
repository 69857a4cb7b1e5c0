// Replacement for the maker's AdvancedButton control (assembly AdvancedButton), which can't be had here.
// It is a plain Button; its one behaviour beyond Button: a click on a button that has no Command
// opens its ContextMenu under it.
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace TORTALIN_AdvancedButton
{
    public class AdvancedButton : Button
    {
        protected override void OnClick()
        {
            if (null == Command && null != ContextMenu)
            {
                ContextMenu.PlacementTarget = this;
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.IsOpen = true;
            }

            base.OnClick();
        }
    }
}
