/*
 * Scheduled startup job that settles the chart time zone and then syncs the machine clock. If no
 * TradingView time zone id is saved, the local zone's IANA id is stored in the settings and its
 * Windows id becomes the global DateTimeZone.TimeZoneId. Otherwise the saved id is looked up and
 * its Windows id is used. Clock sync errors are logged and do not fail the job.
 */
using System;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Jobs;
using Ixvanix.Common.Localization;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Quartz;

internal sealed class TimeZoneSyncJob : BaseScheduledJob<StartupJobParameters>
{
    readonly ISettingService SettingService;

    public TimeZoneSyncJob(ILogger<TimeZoneSyncJob> logger, ISettingService settingService)
        : base(logger)
    {
        SettingService = settingService;
    }

    protected override Task Execute(StartupJobParameters state, IJobExecutionContext context)
    {
        var settings = SettingService.GetSettings<SettingsCommon>();

        if (settings.TradingViewTimeZoneId == null)
        {
            settings.TradingViewTimeZoneId = TimezoneHelper.GetLocalTimezone().IanaId;
            EvtaRia.Converters.DateTimeZone.TimeZoneId = TimezoneHelper.GetLocalTimezone().WindowsId;
        }
        else
        {
            // A saved id that FindTimezone doesn't find sets TimeZoneId to null.
            EvtaRia.Converters.DateTimeZone.TimeZoneId = TimezoneHelper.FindTimezone(settings.TradingViewTimeZoneId)?.WindowsId;
        }
        Sync();
        return Task.CompletedTask;
    }

    void Sync()
    {
        try
        {
            WindowsTimeSync.SyncTime(Environment.MachineName, true, 8);
        }
        catch (Exception ex)
        {
            // Only logged, so the job still completes.
            Logger.LogError(ex, "Sync time");
        }
    }
}
