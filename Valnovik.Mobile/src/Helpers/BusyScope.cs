/*
 * Marks a view model busy and network-busy for the length of a using block, and on dispose clears
 * only the flags it set.
 */
using Valnovik.Mobile.ViewModels;

namespace Valnovik.Mobile.Helpers
{
	public class BusyScope : System.IDisposable
	{
		private readonly BaseViewModel _viewModel;
		private readonly bool _setBusy;
		private readonly bool _setNetworkBusy;

		public BusyScope(BaseViewModel viewModel, bool setBusy = true, bool setNetworkBusy = true)
		{
			_viewModel = viewModel;
			_setBusy = setBusy;
			_setNetworkBusy = setNetworkBusy;

			if (_setBusy)
			{
				_viewModel.IsBusy = true;
			}

			if (_setNetworkBusy)
			{
				_viewModel.IsNetworkBusy = true;
			}
		}

		/// <summary>
		/// The flags are plain booleans, so disposing a nested scope clears them even while an
		/// outer scope is still open.
		/// </summary>
		public void Dispose()
		{
			if (_setBusy)
			{
				_viewModel.IsBusy = false;
			}

			if (_setNetworkBusy)
			{
				_viewModel.IsNetworkBusy = false;
			}
		}
	}
}
