/*
 * Plain data holder for one sub-row under a membership item. Parent is held weakly so the sub-row
 * does not keep its parent item alive, and Margin starts at zero.
 */
using System;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
    public class MembershipSubItemViewModel
    {
        public ImageSource Image { get; set; }
        public string Text { get; set; }
        public string DetailText { get; set; }
        public WeakReference<MembershipItemViewModel> Parent { get; set; }
        public int TargetTabIndex { get; set; }
        public Thickness Margin { get; set; }

        public MembershipSubItemViewModel()
        {
            this.Margin = new Thickness(0);
        }
    }
}
