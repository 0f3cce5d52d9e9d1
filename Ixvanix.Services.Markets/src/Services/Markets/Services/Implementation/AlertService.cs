/*
 * Keeps price alerts in a local storage collection and notifies the trigger service whenever one
 * is created, removed, updated or fires. Create stamps a new alert with a random id, the market's
 * symbols and the latest ticker price. CheckAll is the evaluation path: it fetches one ticker
 * snapshot per exchange and gives each changed alert to a type-specific Check, which may mark it
 * triggered or shift its price band. It then saves the alert and announces the update.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Common.Storage;
using Ixvanix.Models.Enums;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Requests.Notifications.Alerts;
using Ixvanix.Requests.Requests;
using Ixvanix.Services.Markets.Extensions;

namespace Ixvanix.Services.Markets.Services.Implementation
{
    public class AlertService : IAlertService
    {
        private readonly IStorageService _storageService;
        private readonly ITriggerService _triggerService;
        private readonly ITickerRequestService _tickerRequestService;
        private readonly IMarketRequestsService _marketRequestsService;

        public AlertService(IStorageService storageService,
            ITriggerService triggerService, ITickerRequestService tickerRequestService,
            IMarketRequestsService marketRequestsService)
        {
            _storageService = storageService;
            _triggerService = triggerService;
            _tickerRequestService = tickerRequestService;
            _marketRequestsService = marketRequestsService;
        }

        /// <summary>
        /// A null alert throws before any request is made; the market lookup and ticker fetch both
        /// happen before the alert is stored.
        /// </summary>
        public async Task Create(string marketId, string exchangeId, Alert alert)
        {
            if (alert == null)
                throw new NullReferenceException();

            var tickers = await _tickerRequestService.GetAll(exchangeId);

            // When the exchange has no ticker for this market, last is null and the alert starts
            // with a null CurrentPrice, so the first CheckAll that finds a price treats it as
            // changed.
            var last = tickers.FirstOrDefault(p => p.MarketId == marketId);

            var market = await _marketRequestsService.GetMarket(marketId, exchangeId);

            // Get, Remove and Reactivate look alerts up by this ten-character id.
            alert.Id = Utils.RandomString(10);
            alert.MarketId = marketId;
            alert.ExchangeId = exchangeId;
            alert.QuoteSymbol = market.QuoteSymbol;
            alert.BaseSymbol = market.BaseSymbol;
            alert.CurrentPrice = last?.Price;

            var db = _storageService.GetDatabase(GlobalSettings.StorageName);

            var alerts = db.GetCollection<Alert>();

            alerts.Insert(alert);

            await _triggerService.SendAlertCreated(alert);
        }
        
        public async Task<List<Alert>> GetAll()
        {
            // The storage read is synchronous; it is only wrapped in a completed task.
            return await Task.FromResult(_storageService.GetAllAlerts());
        }
        
        public async Task<List<Alert>> GetAll(string marketId)
        {
            var alerts = await GetAll();

            // Filtering happens in memory after every stored alert is loaded.
            return alerts.Where(p => p.MarketId == marketId).ToList();
        }

        public async Task<Alert> Get(string alertId)
        {
            var alerts = _storageService.GetDatabase(GlobalSettings.StorageName)
                .GetCollection<Alert>();

            var alert = alerts.FindById(alertId);

            return await Task.FromResult(alert);
        }

        public async Task Remove(string alertId)
        {
            var alerts = _storageService.GetDatabase(GlobalSettings.StorageName)
                .GetCollection<Alert>();

            alerts.Delete(alertId);

            await _triggerService.SendAlertRemoved(alertId);
        }

        public async Task CheckAll(string exchangeId)
        {
            var alerts = _storageService.GetAllAlerts()
                .Where(p => p.Status == AlertStatus.Active && p.ExchangeId == exchangeId)
                .ToList();

            // Returning here avoids the ticker request when the exchange has no active alerts.
            if (!alerts.Any())
            {
                return;
            }

            // One snapshot is shared by every alert of the exchange, so all of them are judged
            // against the same prices.
            var tickers = await _tickerRequestService.GetAll(exchangeId);

            foreach (var alert in alerts)
            {
                if (alert.Status == AlertStatus.Triggered)
                {
                    continue;
                }

                var result = tickers.FirstOrDefault(tick => tick.MarketId == alert.MarketId);

                if (result == null)
                {
                    continue;
                }

                // An unchanged price skips evaluation and saving alike, so even a time-interval
                // alert fires only on a check where the price moved.
                if (result.Price == alert.CurrentPrice)
                {
                    continue;
                }

                // The new price must be set before Check, because every Check reads CurrentPrice.
                alert.CurrentPrice = result.Price;

                // An alert of any other subtype still has its new price saved and announced, but
                // nothing is evaluated.
                switch (alert)
                {
                    case CrossingAlert crossingAlert:
                        await Check(crossingAlert);
                        break;
                    case MovingAlert movingAlert:
                        await Check(movingAlert);
                        break;
                    case TimeIntervalAlert timeAlert:
                        await Check(timeAlert);
                        break;
                }

                // Persists whatever Check changed (status, bands, last trigger) together with the
                // new price.
                _storageService.UpdateAlert(alert);

                await _triggerService.SendAlertUpdated(alert.Id);
            }
        }

        public async Task Reactivate(string alertId)
        {
            var alert = _storageService.GetDatabase(GlobalSettings.StorageName)
                .GetCollection<Alert>()
                .FindById(alertId);

            if (alert != null)
            {
                // An active status makes CheckAll pick the alert up again, and clearing
                // TriggeredAt lets the next firing record its own time.
                alert.Status = AlertStatus.Active;
                alert.TriggeredAt = null;
                _storageService.UpdateAlert(alert);

                await _triggerService.SendAlertUpdated(alert.Id);
            }
        }

        public async Task ClearTriggered()
        {
            var alerts = _storageService.GetAllAlerts()
                .Where(p => p.Status == AlertStatus.Triggered).ToList();

            foreach (var alert in alerts)
            {
                // Each alert goes through Remove, so every deletion sends its own removal notice.
                await Remove(alert.Id);
            }
        }

        private async Task Check(CrossingAlert alert)
        {
            var shot = false;

            // Comparisons are strict: with an Up target of 100, a price of exactly 100 does not
            // fire but 100.01 does. Once triggered, the alert is left out of later CheckAll runs
            // until reactivated.
            if (alert.AlertDirection == AlertDirection.Up && alert.CurrentPrice > alert.TargetPrice)
            {
                shot = true;
            }
            else if (alert.AlertDirection == AlertDirection.Down && alert.CurrentPrice < alert.TargetPrice)
            {
                shot = true;
            }

            if (shot)
            {
                alert.Status = AlertStatus.Triggered;
                alert.TriggeredAt = DateTime.UtcNow;

                await _triggerService.SendAlertPriceReached(alert,
                    CreateAlertTriggeredInfo(alert, AlertTypes.CrossingAlert, alert.TargetPrice));
            }
        }

        private async Task Check(MovingAlert alert)
        {
            // On first evaluation the band is seeded around the price: price 1234 with
            // TriggerEvery 100 gives LowPrice 1200 and HighPrice 1300.
            if (alert.HighPrice == null || alert.LowPrice == null)
            {
                alert.LowPrice = alert.CurrentPrice - alert.CurrentPrice % alert.TriggerEvery;
                alert.HighPrice = alert.LowPrice + alert.TriggerEvery;
            }

            var longTrigger = alert.AlertDirection == AlertDirection.Up ||
                              alert.AlertDirection == AlertDirection.Both;
            var shortTrigger = alert.AlertDirection == AlertDirection.Down ||
                               alert.AlertDirection == AlertDirection.Both;

            decimal? currentTrigger = null;
            
            // Up is tested first, so with Both at most one branch fires per check.
            if (longTrigger && alert.CurrentPrice > alert.HighPrice)
            {
                // Rounds down to the step: a price of 1350 against a 1300 high gives trigger 1300.
                currentTrigger = alert.CurrentPrice - alert.CurrentPrice % alert.TriggerEvery;
                    
                alert.LastTriggerPrice = currentTrigger;
            } 
            else if (shortTrigger && alert.CurrentPrice < alert.LowPrice)
            {
                // Rounds up to the step: a price of 1150 against a 1200 low gives 1100 + 100 =
                // 1200.
                currentTrigger = (alert.CurrentPrice - alert.CurrentPrice % alert.TriggerEvery) + alert.TriggerEvery;
                    
                alert.LastTriggerPrice = currentTrigger;
            }

            if (currentTrigger != null)
            {
                // The direction handed on is the move that fired, not the alert's setting (Both).
                var firedDirection = alert.CurrentPrice > alert.HighPrice ? AlertDirection.Up : AlertDirection.Down;

                // The band is re-centred one step either side of the trigger level: 1300 gives
                // 1200 to 1400, so a further full step is needed to fire again. firedDirection has
                // to be read above, while HighPrice still holds the old band.
                alert.HighPrice = alert.LastTriggerPrice + alert.TriggerEvery;
                alert.LowPrice = alert.LastTriggerPrice - alert.TriggerEvery;

                await _triggerService.SendAlertPriceReached(alert,
                    CreateAlertTriggeredInfo(alert, AlertTypes.MovingAlert, currentTrigger, firedDirection));
            }
        }
        
        private async Task Check(TimeIntervalAlert alert)
        {
            var now = DateTime.UtcNow;

            var last = alert.LastTriggered;

            var diff = now - last;

            // Only a gap strictly longer than Interval fires. Because of the price-change gate in
            // CheckAll, the time alert can fire late, at the first check after the interval where
            // the price has moved.
            if (diff > alert.Interval)
            {
                // The clock is read again here instead of reusing now.
                alert.LastTriggered = DateTime.UtcNow;

                await _triggerService.SendAlertPriceReached(alert,
                    CreateAlertTriggeredInfo(alert, AlertTypes.TimeIntervalAlert, null));
            }
        }
        
        /// <summary>
        /// An explicit direction overrides the alert's own setting, and the enum name is
        /// lowercased, e.g. "up". A null price is reported as 0, and alerts that never set
        /// TriggeredAt (moving and time alerts) report the current time. Symbol takes the form
        /// base/quote.
        /// </summary>
        private static AlertTriggerInfo CreateAlertTriggeredInfo(Alert alert, string alertType, decimal? triggerPrice, AlertDirection? direction = null)
        {
            return new AlertTriggerInfo
            {
                AlertType = alertType,
                BaseSymbol = alert.BaseSymbol,
                QuoteSymbol = alert.QuoteSymbol,
                Symbol = alert.BaseSymbol + '/' + alert.QuoteSymbol,
                CurrentPrice = alert.CurrentPrice ?? 0,
                TriggerPrice = triggerPrice,
                Direction = (direction ?? alert.AlertDirection)?.ToString().ToLowerInvariant(),
                OptionalMessage = alert.OptionalMessage ?? string.Empty,
                TriggeredAt = alert.TriggeredAt ?? DateTime.UtcNow
            };
        }
    }
}
