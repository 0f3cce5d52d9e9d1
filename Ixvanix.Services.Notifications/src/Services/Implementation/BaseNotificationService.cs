/*
 * Abstract base for notification services that shares logger, trigger and setting services with
 * subclasses and builds alert message text. Alert data flows from an AlertTriggerInfo through
 * BuildAlertVars into a placeholder dictionary, which LoadTemplate or FillVars substitutes into an
 * HTML template looked up by name. BuildAlertSentence supplies the one-line human summary used
 * both inside that dictionary and on its own.
 */
using System.Collections.Generic;
using Ixvanix.Common;
using Ixvanix.Common.Helpers;
using Ixvanix.Requests.Notifications.Alerts;
using MediatR;
using Microsoft.Extensions.Logging;

namespace Ixvanix.Services.Notifications.Services.Implementation
{
    public abstract class BaseNotificationService
    {
        private readonly ILogger             _logger;
        private readonly ITriggerService     _triggerService;
        private readonly ISettingService     _settingService;

        protected BaseNotificationService(ILogger logger, ITriggerService triggerService, ISettingService settingService)
        {
            _logger         = logger;
            _triggerService = triggerService;
            _settingService = settingService;
        }

        // ReSharper disable once ConvertToAutoProperty
        public ILogger Logger => _logger;

        // ReSharper disable once ConvertToAutoProperty
        public ITriggerService TriggerService => _triggerService;

        // ReSharper disable once ConvertToAutoProperty
        protected ISettingService SettingService => _settingService;

        /// <summary>
        /// Chooses a trigger name by the notification's runtime type: AlertPriceReached gives
        /// "Notifications.AlertPriceReached", and any other type, including a null argument, falls
        /// to the discard and gives null.
        /// </summary>
        protected string GetAlertTriggerName(INotification notification)
        {
            return notification switch
                   {
                       AlertPriceReached n => "Notifications.AlertPriceReached",
                       _ => null
                   };
        }

        /// <summary>
        /// Builds the template key from the name, so "PriceAlert" becomes
        /// "Ixvanix.Services.Notifications.Templates.PriceAlert.html"; a null vars dictionary
        /// returns the template with its placeholders untouched.
        /// </summary>
        protected string LoadTemplate(string name, Dictionary<string, string> vars)
        {
            var content = Utils.GetHtmlTemplate($"Ixvanix.Services.Notifications.Templates.{name}.html");

            if (vars is null)
            {
                return content;
            }
            
            return FillVars(vars, content);
        }

        protected string FillVars(Dictionary<string, string> vars, string content)
        {
            var renderedContent = content;

            foreach (var e in vars)
            {
                renderedContent = renderedContent.Replace("--@" + e.Key + "@--", e.Value);
            }

            return renderedContent;
        }

        /// <summary>
        /// Keys match the template markers without their --@ and @-- wrappers. A missing trigger
        /// price or direction becomes an empty string, while SYMBOL, QUOTE-SYMBOL and MESSAGE are
        /// passed as they are, so a null message removes its marker when filled.
        /// </summary>
        protected static Dictionary<string, string> BuildAlertVars(AlertTriggerInfo trigger)
        {
            return new Dictionary<string, string>()
                   {
                       { "SYMBOL", trigger.Symbol },
                       { "ALERT-TYPE", trigger.AlertType },
                       { "ALERT-SENTENCE", BuildAlertSentence(trigger) },
                       { "CURRENT", DecimalFormatter.Format(trigger.CurrentPrice) },
                       { "TRIGGER", trigger.TriggerPrice.HasValue ? DecimalFormatter.Format(trigger.TriggerPrice) : "" },
                       { "QUOTE-SYMBOL", trigger.QuoteSymbol },
                       { "DIRECTION", trigger.Direction ?? "" },
                       { "MESSAGE", trigger.OptionalMessage }
                   };
        }

        protected static string BuildAlertSentence(AlertTriggerInfo trigger)
        {
            // For a price alert with BaseSymbol BTC, Direction "up", TriggerPrice 50000 and
            // CurrentPrice 50100 in USDT, the result reads "BTC crossed above 50000 USDT.
            // Currently: 50100 USDT", with numbers in whatever form DecimalFormatter gives.
            var current = DecimalFormatter.Format(trigger.CurrentPrice) + " " + trigger.QuoteSymbol;

            switch (trigger.AlertType)
            {
                case "price":
                case "price_change_pct":
                    // Any direction other than exactly "up", including null, is worded as dropped
                    // below.
                    var direction = trigger.Direction == "up" ? "crossed above" : "dropped below";
                    var target = DecimalFormatter.Format(trigger.TriggerPrice) + " " + trigger.QuoteSymbol;
                    return $"{trigger.BaseSymbol} {direction} {target}. Currently: {current}";

                case "23h_volume":
                    return $"{trigger.BaseSymbol} 23h quote volume exceeded threshold. Currently: {current}";

                // Unknown alert types fall back to the full Symbol instead of BaseSymbol.
                default:
                    return $"{trigger.Symbol} alert triggered. Currently: {current}";
            }
        }
    }
}
