/*
 * Manages exchange accounts by keeping an in-memory cache and a database collection in step, and
 * pushes a trigger notification after each change. Add, Update, Remove and Rename write to both
 * stores, while Get and GetExchanges read only the cache, so LoadToCache has to run before reads
 * can see stored accounts. GetProps and GetInfo look an account up in the cache and pass it to the
 * API provider for the matching API interface. GetSupportedExchanges describes every account type
 * registered in the container under the account key, using each type's public info and class
 * attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Ixvanix.Common;
using Ixvanix.Common.Implementation;
using Ixvanix.Common.SDK;
using Ixvanix.Common.Storage;
using Ixvanix.Models.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Requests.Notifications.Exchanges;
using Autofac;

namespace Ixvanix.Services.Exchanges.Services.Implementation
{
    public class ExchangeService : IExchangeService
    {
        private readonly IStorageService _storageService;
        private readonly ICacheService _cacheService;
        private readonly ITriggerService _triggerService;
        private readonly IApiProvider _apiProvider;

        public ExchangeService(IStorageService storageService, ICacheService cacheService, ITriggerService triggerService, IApiProvider apiProvider)
        {
            _storageService = storageService;
            _cacheService = cacheService;
            _triggerService = triggerService;
            _apiProvider = apiProvider;
        }

        /// <summary>
        /// Rejects a blank title and, through Validate, a duplicate account before giving the
        /// exchange a new GUID id and a UTC add time. It fills the cache first, then inserts into
        /// the database, then announces the new id and provider name.
        /// </summary>
        public async Task<string> Add(ExchangeBase exchange)
        {
            if (string.IsNullOrWhiteSpace(exchange.Title))
                throw new Exception(Text.AccountTitleCantBeEmpty);

            Validate(exchange);
            
            exchange.Id = Guid.NewGuid().ToString();
            exchange.DateAdded = DateTime.UtcNow;
            _cacheService.AddExchange(exchange);
            _storageService.GetDatabase(Text.DatabaseName)
                .GetCollection<ExchangeBase>()
                .Insert(exchange);

            await _triggerService.Push(new ExchangeAdded { ExchangeId = exchange.Id, ProviderName = exchange.GetName()});
            return exchange.Id;
        }

        /// <summary>
        /// Writes the database before the cache. The notification carries only the id.
        /// </summary>
        public async Task Update(ExchangeBase account)
        {
            _storageService.GetDatabase(Text.DatabaseName)
                .GetCollection<ExchangeBase>()
                .Update(account);
            _cacheService.UpdateExchange(account);
            await _triggerService.Push(new ExchangeUpdated(account.Id));
        }

        public async Task<ExchangeProps> GetProps(string exchangeId)
        {
            var exchange = await Get(exchangeId);
            return await _apiProvider.Get<IExchangeDataApi>(exchange).GetProps();
        }

        /// <summary>
        /// Reads only the cache and wraps the result in a completed task. There is no database
        /// lookup here.
        /// </summary>
        public async Task<ExchangeBase> Get(string id)
        {
            return await Task.FromResult(_cacheService.GetExchange(id));
        }

        /// <summary>
        /// With accounts named Huobi, Zeta, Okex and Binance, the ranks are 5, MaxValue, 2 and 1,
        /// so the order is Binance, Okex, Huobi, Zeta.
        /// </summary>
        public async Task<List<ExchangeBase>> GetExchanges()
        {
            // Sorting looks up each account's GetName() in a fixed rank table; names not in it
            // come last. Accounts with the same rank are then ordered by name.
            var accounts = await Task.FromResult(_cacheService.GetExchanges()
                .OrderBy(x => new Dictionary<string, int>
                {
                    { "Binance", 1},
                    { "Okex", 2},
                    { "KuCoin", 3},
                    { "Huobi", 5}
                }.TryGetValue(x.GetName() ?? "", out var rank) ? rank : int.MaxValue)
                .ThenBy(x => x.GetName())
                .ToList());
            return accounts;
        }

        /// <summary>
        /// Uses only the exchange's id: it evicts the account from the cache, deletes the database
        /// record, then pushes ExchangeRemoved.
        /// </summary>
        public async Task Remove(ExchangeBase exchange)
        {
            _cacheService.RemoveExchange(exchange.Id);
            _storageService.GetDatabase(Text.DatabaseName)
                .GetCollection<ExchangeBase>()
                .Delete(exchange.Id);
            await _triggerService.Push(new ExchangeRemoved { ExchangeId = exchange.Id});
        }

        /// <summary>
        /// Runs synchronously and returns an already completed task. It adds every stored record to
        /// the cache one by one.
        /// </summary>
        public Task LoadToCache()
        {
            var exchanges = _storageService.GetDatabase(Text.DatabaseName).GetCollection<ExchangeBase>().FindAll();
            foreach (var exchange in exchanges)
            {
                _cacheService.AddExchange(exchange);
            }
            return Task.CompletedTask;
        }

        public async Task<List<ExchangePluginInfo>> GetSupportedExchanges()
        {
            var exchanges = new List<ExchangePluginInfo>();
            // Resolves one instance of each registered account type from the shared container.
            // These instances act only as templates and are never stored.
            var accounts = ContainerService.GetContainer().ResolveKeyed<IEnumerable<ExchangeBase>>(RegistrationKey.Account);
            foreach (var exchangeBase in accounts)
            {
                // Each public-info request is awaited in turn, so the total time grows with the
                // number of registered types.
                var info = await _apiProvider.Get<IAccountApi>(exchangeBase).GetPublicInfo();
                var type = exchangeBase.GetType();
                var attributes = type.GetCustomAttributes(true);
                var group = attributes.OfType<GroupAttribute>().FirstOrDefault();
                var note = attributes.OfType<NoteAttribute>().FirstOrDefault();
                // The image paths are built from the type's assembly name. SignupText is set only
                // when the provider reports a signup URL. A type without a group attribute falls
                // into the shared "other" group.
                var exchange = new ExchangePluginInfo(type)
                {
                    IsDisabled = attributes.OfType<AddDisabledAttribute>().Any(),
                    Image = $"{Text.ImageResourcePlaceholder}{type.Assembly.GetName().Name}{Text.ImageResourceExtension}",
                    SmallImage = $"{Text.ImageResourcePlaceholder}{type.Assembly.GetName().Name}{Text.ImageResourceSmallFixPlaceholder}{Text.ImageResourceExtension}",
                    SignupText = info.SignupUrl == null ? null : $"{Text.SignupPrefix}{exchangeBase.GetName()}{Text.SignupSufix}",
                    Note = note?.Note,
                    NewAccountRegistrationUrl = info.SignupUrl,
                    HowToConnectTutorialUrl = info.HowToConnectTutorialUrl,
                    IsApiWhitelistingRequired = info.IpWhiteListingRequired,
                    ApiKeyManagementPage = info.ApiManagementUrl,
                    ProviderType = group?.Name ?? Text.OtherAccountGroup
                };
                exchanges.Add(exchange);
            }
            return exchanges;
        }

        public async Task<ExchangeInfo> GetInfo(string exchangeId)
        {
            var exchange = await Get(exchangeId);
            return await _apiProvider.Get<IAccountApi>(exchange).GetPublicInfo();
        }

        /// <summary>
        /// The duplicate check compares Title exactly against every cached account, including this
        /// one, so renaming an account to its current title also throws. The cached object is
        /// changed in place before Update saves it.
        /// </summary>
        public async Task Rename(string exchangeId, string newName)
        {
            if (string.IsNullOrWhiteSpace(newName))
                throw new Exception(Text.AccountTitleCantBeEmpty);

            var exchange = await Get(exchangeId);
            if (_cacheService.GetExchanges().Any(x => x.Title == newName))
                throw new Exception(Text.ExchangeNameAlreadyExists);

            exchange.Title = newName;

            await Update(exchange);
        }

        /// <summary>
        /// Only key-and-secret accounts are checked. With a non-empty key, any cached
        /// key-and-secret account holding the same key is a duplicate. With an empty key, any
        /// cached account of any type with the same GetName() is a duplicate. Both cases throw the
        /// same message.
        /// </summary>
        private void Validate(ExchangeBase exchange)
        {
            if (exchange is KeySecretAuthExchangeBase apiKeyAccount)
            {
                var accounts = _cacheService.GetExchanges();
                if (!string.IsNullOrEmpty(apiKeyAccount.Key) && accounts.OfType<KeySecretAuthExchangeBase>().Any(x => x.Key == apiKeyAccount.Key))
                {
                    throw new Exception(Text.ExchangeWithSameKeyAlreadyExists);
                }
                if (string.IsNullOrEmpty(apiKeyAccount.Key) && accounts.Any(x => x.GetName() == exchange.GetName()))
                {
                    throw new Exception(Text.ExchangeWithSameKeyAlreadyExists);
                }
            }
        }
    }
}
