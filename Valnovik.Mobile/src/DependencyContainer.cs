using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
using Valnovik.Mobile.Data;
using Valnovik.Mobile.Net;
using Valnovik.Mobile.Services;
using Valnovik.Mobile.Settings;
using WhiteLabel.Shared.Services;
using Xamarin.Forms;

namespace Valnovik.Mobile
{
    /// <summary>
    /// Builds the app's classes with their dependencies. Services that only the platform head can
    /// supply are handed on from DependencyService.
    /// </summary>
    public static class DependencyContainer
    {
        private static readonly IContainer Container = Build();

        private static IContainer Build()
        {
            var builder = new ContainerBuilder();

            // View models are owned by the page that asked for them, which hands them back to
            // Release.
            builder.RegisterAssemblyTypes(typeof(DependencyContainer).Assembly)
                .Where(m => m.Name.EndsWith("ViewModel") && !m.IsAbstract)
                .AsSelf()
                .ExternallyOwned();

            builder.RegisterType<ApiClient>().As<IApiClient>();
            builder.RegisterType<AuthTokenProvider>().As<IAuthTokenProvider>();
            builder.RegisterType<MembershipService>().As<IMembershipService>();
            builder.RegisterType<AlertService>().As<IAlertService>();
            builder.RegisterType<AppCenterMetrics>().As<IMetrics>().SingleInstance();

            builder.RegisterType<MembershipRepository>().As<IMembershipRepository>().SingleInstance();
            builder.RegisterType<NotificationsRepository>().As<INotificationsRepository>().SingleInstance();
            builder.RegisterType<AppSettings>().As<IAppSettings>().SingleInstance();

            builder.Register(c => DependencyService.Get<IUserLocationProvider>()).ExternallyOwned();
            builder.Register(c => DependencyService.Get<IPushService>()).ExternallyOwned();
            builder.Register(c => DependencyService.Get<IMobileVerificationService>()).ExternallyOwned();

            return builder.Build();
        }

        public static T Get<T>()
        {
            return Container.Resolve<T>();
        }

        /// <summary>
        /// The parameters are a TypedParameter, or an anonymous object whose property names fill
        /// the constructor parameters of the same name.
        /// </summary>
        public static T Get<T>(object parameters)
        {
            return Container.Resolve<T>(ToParameters(parameters));
        }

        /// <summary>
        /// Disposes what Get made, which cancels its pending requests.
        /// </summary>
        public static void Release(object instance)
        {
            (instance as System.IDisposable)?.Dispose();
        }

        private static IEnumerable<Parameter> ToParameters(object parameters)
        {
            if (parameters is Parameter parameter)
            {
                return new[] { parameter };
            }

            return parameters.GetType().GetProperties()
                .Select(m => new NamedParameter(m.Name, m.GetValue(parameters)))
                .ToList();
        }
    }

    /// <summary>
    /// Fills the constructor parameter that a T can be assigned to.
    /// </summary>
    public class TypedParameter<T> : ConstantParameter
    {
        public TypedParameter(T value)
            : base(value, m => m.ParameterType.IsAssignableFrom(typeof(T)))
        {
        }
    }
}
