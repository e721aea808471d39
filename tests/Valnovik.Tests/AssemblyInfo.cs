using Xunit;

// Xamarin.Forms keeps its state in statics (Application.Current, MessagingCenter,
// DependencyService), so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
