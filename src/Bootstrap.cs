/*
 * Registers the app's services in a shared container, has the navigation service scan assemblies
 * for view models, and then runs an optional platform-specific step.
 */
using System;
using System.Reflection;
using Microsoft.MobCAT;
using Microsoft.MobCAT.Forms.Services;
using BrineRio.Models;
using BrineRio.Services;
using BrineRio.ViewModels;
using BrineRio.Views;

namespace BrineRio
{
    public static class Bootstrap
    {
        public static void Begin(Action platformSpecificBegin = null)
        {
            // Kept in a local because this one instance is registered as INavigationService and is
            // then used below to register view models.
            var navigationService = new NavigationService();

            ServiceContainer.Register<Microsoft.MobCAT.MVVM.Abstractions.INavigationService>(navigationService);
            // From here on, services are registered as factory lambdas rather than as ready-made
            // instances.
            ServiceContainer.Register<IMainThreadAsyncService>(() => new MainThreadAsyncService());
            ServiceContainer.Register<ISubmissionPackagingService>(() => new SubmissionPackagingService());
            ServiceContainer.Register<IGeolocationService>(() => new GeolocationService());
            ServiceContainer.Register<IGeocodingService>(() => new GeocodingService());
            ServiceContainer.Register<IDataStore<Sub>>(() => new SubmissionDataStore());
            ServiceContainer.Register<AppInfoService>(() => new AppInfoService());
            ServiceContainer.Register<OauthService>(() => new OauthService());

            navigationService.RegisterViewModels(typeof(SubListViewModel).GetTypeInfo().Assembly);

            navigationService.RegisterViewModels(typeof(SubCollectionViewModel).GetTypeInfo().Assembly);

            // Runs last, after all the shared registrations above; passing null skips it.
            platformSpecificBegin?.Invoke();
        }
    }
}
