using System;
using GalaSoft.MvvmLight;
using Ixvanix.Models.Models;

namespace QualaFen.Views
{
	/// <summary>
	/// Wraps one MinVolumeEntry for editing: each changed Symbol or MinVolume is written straight
	/// into the entry, announced, and then the owner's settings are saved.
	/// </summary>
	internal sealed class MinVolumeEntryViewModel : ViewModelBase
	{
		private readonly ScreenerSettingsViewModel owner;

		private readonly MinVolumeEntry entry;

		public MinVolumeEntryViewModel(ScreenerSettingsViewModel owner, MinVolumeEntry entry)
		{
			this.owner = owner;
			this.entry = entry;
		}

		public string Symbol
		{
			get
			{
				return entry.Symbol;
			}
			set
			{
				// An unchanged value returns early, so setting the same text again neither
				// notifies nor saves.
				if (value == entry.Symbol)
				{
					return;
				}
				entry.Symbol = value;
				base.RaisePropertyChanged("Symbol");
				owner.Settings.Save();
			}
		}

		public double MinVolume
		{
			get
			{
				return entry.MinVolume;
			}
			set
			{
				// Equals is used rather than ==, so NaN counts as equal to NaN and setting NaN
				// again does not save again.
				if (value.Equals(entry.MinVolume))
				{
					return;
				}
				entry.MinVolume = value;
				base.RaisePropertyChanged("MinVolume");
				owner.Settings.Save();
			}
		}
	}
}
