/*
 * Binds each markets-module service implementation to its interface in Autofac. Under Autofac's
 * default lifetime, every resolution gets a new instance.
 */
using Ixvanix.Common;
using Ixvanix.Misc.Services;
using Ixvanix.Services.Markets.Services;
using Ixvanix.Services.Markets.Services.Implementation;
using Autofac;

namespace Ixvanix.Services.Markets
{
	public class ContainerRegistration : IServicesRegistration
	{
		public ContainerRegistration()
		{
		}

		/// <summary>
		/// Adds seven bindings, one per interface; the quick-chart interface is served by
		/// QuickChartService.
		/// </summary>
		public void Register(ContainerBuilder builder)
		{
			builder.RegisterType<MarketService>().As<IMarketService>();
			builder.RegisterType<MarketLimitsService>().As<IMarketLimitsService>();
			builder.RegisterType<CandlesService>().As<ICandlesService>();
			builder.RegisterType<MultiChartService>().As<IMultiChartService>();
            builder.RegisterType<ScreenerService>().As<IScreenerService>();
            builder.RegisterType<QuickChartService>().As<IQuickChartsService>();
            builder.RegisterType<AlertService>().As<IAlertService>();
		}
	}
}
