using System;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.SDK;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Notifications.Markets;
using Autofac;
using GalaSoft.MvvmLight;

namespace Ixvanix.App.ViewModels.Exchanges
{
    /// <summary>
    /// An exchange as the lists show it: its model, props and title (the user's, else the exchange's name); dimmed while its markets are removed.
    /// </summary>
    public class ExchangeViewModel : ViewModelBase
    {
        private bool _isDimmed;

        public ExchangeViewModel(ExchangeBase model) => Model = model;

        public ExchangeBase Model { get; private set; }
        public ExchangeProps Props { get; set; }
        public string Id => Model.Id;
        public DateTime DateAdded => Model.DateAdded;
        public virtual string Title => string.IsNullOrEmpty(Model.Title) ? Model.GetName() : Model.Title;
        public string ProviderName => Model.GetName();

        public bool IsDimmed
        {
            get => _isDimmed;
            private set => Set(ref _isDimmed, value);
        }

        public void SubscribeTriggers()
        {
            var triggers = ContainerService.GetContainer().Resolve<ITriggerService>();
            triggers.Subscribe<MarketsRemoved>(this, e => { if (e.ExchangeId == Id) IsDimmed = true; });
            triggers.Subscribe<MarketsUpdated>(this, e => { if (e.ExchangeId == Id) IsDimmed = false; });
        }

        public void UpdateModel(ExchangeBase model)
        {
            Model = model;
            RaisePropertyChanged(nameof(Model));
            RaisePropertyChanged(nameof(Title));
        }

        public void UpdateTitle(string title)
        {
            Model.Title = title;
            RaisePropertyChanged(nameof(Title));
        }

        public override string ToString() => Title;
    }

    /// <summary>An exchange that ExchangeVisibilityConverter hides its controls for; nothing in the tree makes one yet.</summary>
    public class RestrictedExchangeViewModel : ExchangeViewModel
    {
        public RestrictedExchangeViewModel(ExchangeBase model) : base(model) { }
    }
}
