/*
 * A base for views inside a membership detail screen. Each instance subscribes at construction to
 * MembershipUpdated messages sent by MembershipDetailViewModel and passes only those for its own
 * merchant to OnMembershipUpdated. CleanUp removes the subscription.
 */
using WhiteLabel.Shared.DTOs;
using Xamarin.Forms;

namespace Valnovik.Mobile.ViewModels
{
	public abstract class MembershipDetailChildViewModel : BindableObject
	{
		public MembershipData Membership { get; }

		protected MembershipDetailChildViewModel (MembershipData membership)
		{
			Membership = membership;

			MessagingCenter.Subscribe<MembershipDetailViewModel, MembershipData> (this, Messaging.MembershipUpdated,
				OnMembershipUpdatedReceived);
		}

		public void CleanUp ()
		{
			MessagingCenter.Unsubscribe<MembershipDetailViewModel, MembershipData> (this, Messaging.MembershipUpdated);
		}

		protected abstract void OnMembershipUpdated (MembershipData membership);

		void OnMembershipUpdatedReceived (MembershipDetailViewModel sender, MembershipData membership)
		{
			// Messages are matched by MerchantId. The Membership property is never replaced, so
			// subclasses receive the new data only as the argument.
			if (membership.MerchantId != Membership.MerchantId)
			{
				return;
			}

			OnMembershipUpdated (membership);
		}
	}
}
