/*
 * Holds the amount and unit picked in a time-interval alert dialog and turns them into a
 * TimeIntervalAlert. The property setters raise change notifications only when the stored value
 * actually differs. HasPendingAlerts is true only for a positive Value, and GetAlert builds the
 * alert from the current Value and Unit.
 */
using System;
using System.Collections.Generic;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models.Alerts;
using EvtaRia.ViewModels;
using QualaFen.Views;

internal sealed class IntervalDialogViewModel : DialogViewModel<TimeIntervalAlertDialog>, IAlertProvider
{
    private int? value = null;
    private string unit;

    public int? Value
    {
        get => value;
        set
        {
            if (value == this.value)
            {
                return;
            }

            this.value = value;
            RaisePropertyChanged(nameof(Value));
        }
    }

    public string Unit
    {
        get => unit;
        set
        {
            if (value == unit)
            {
                return;
            }

            unit = value;
            RaisePropertyChanged(nameof(Unit));
        }
    }

    public bool HasPendingAlerts()
    {
        // A null Value makes this lifted comparison false, so null, zero and negative amounts all
        // report no pending alert.
        return Value > 0;
    }

    public Alert GetAlert(CreateAlertDialogViewModel context)
    {
        TimeSpan timeSpan = default;
        // Only "minute", "hour" and "day" match, case-sensitively; any other or null unit leaves
        // the interval at zero, and a null Value counts as 0. Example: Value 3 with "hour" gives a
        // three-hour interval.
        switch (Unit)
        {
            case "minute":
                timeSpan = TimeSpan.FromMinutes(Value.GetValueOrDefault());
                break;
            case "hour":
                timeSpan = TimeSpan.FromHours(Value.GetValueOrDefault());
                break;
            case "day":
                timeSpan = TimeSpan.FromDays(Value.GetValueOrDefault());
                break;
        }

        return new TimeIntervalAlert
        {
            AlertDirection = null,
            Interval = timeSpan,
            Unit = Unit,
            Value = Value.GetValueOrDefault(),
            LastTriggered = DateTime.UtcNow
        };
    }
}
