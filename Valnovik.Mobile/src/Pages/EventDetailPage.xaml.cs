/*
 * Shows one event: the constructor resolves a view model from the dependency container, passing
 * the event and a handler wrapping this page, binds it, and pins the event on the map when it has
 * a location. Button handlers delegate to the view model, then report a metric.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Xamarin.Forms;
using Xamarin.Forms.Maps;
using WhiteLabel.Shared.DTOs;
using Valnovik.Mobile.ViewModels;
using Valnovik.Mobile.Extensions;
using Valnovik.Mobile.Services;

namespace Valnovik.Mobile.Pages
{
	public partial class EventDetailPage : ContentPage
	{
		private readonly EventDetailViewModel _viewModel;

		public EventDetailPage(Event @event)
		{
			InitializeComponent();

			_viewModel = DependencyContainer.Get<EventDetailViewModel>(new { handler = new PageViewModelHandler(this), @event });
			BindingContext = _viewModel;

			if (_viewModel.HasLocation)
			{
				var position = new Position(_viewModel.Latitude, _viewModel.Longitude);
				Map.Pins.Add(new Pin()
				{
					Position = position,
					Label = _viewModel.Title,
					Address = _viewModel.Address,
				});

				// Runs after the pin is added, so the view fits that pin.
				Map.ZoomToFitPins();
			}

			Metrics.ReportEvent("Events: viewed details");
		}

		~EventDetailPage()
		{
			DependencyContainer.Release(_viewModel);
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();
			// Runs on every appearance, not only the first.
			await _viewModel.InitializeAsync();
		}

		public async void OnAddToCalendarClicked(object sender, EventArgs e)
		{
			await _viewModel.AddToCalendarAsync();
			// Reached only if the calendar call completes without throwing.
			Metrics.ReportEvent("Events: added to calendar");
		}

		public void OnGetDirectionsClicked(object sender, EventArgs e)
		{
			_viewModel.GetDirections();
			Metrics.ReportEvent("Events: got directions");
		}
	}
}
