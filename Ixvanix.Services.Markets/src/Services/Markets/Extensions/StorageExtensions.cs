/*
 * Reads and writes alerts, quick-chart items and multi-chart items through IStorageService, all in
 * the database named by DB.MarketDB. Each method fetches the database and its typed collection
 * again on every call, so no handle is held between calls. Alerts can be listed and updated.
 * Quick-chart items, under watch-list method names, can be listed, fetched, inserted and deleted
 * by ticker id. Multi-chart items support the same calls plus update.
 */
using System.Collections.Generic;
using Ixvanix.Common.Storage;
using Ixvanix.Constants;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.Alerts;
using Ixvanix.Models.Models.Misc;

namespace Ixvanix.Services.Markets.Extensions
{
    public static class StorageExtensions {
        
        public static List<Alert> GetAllAlerts(this IStorageService storageService)
        {
            return storageService.GetDatabase(DB.MarketDB).GetCollection<Alert>().FindAll();
        }
        public static void UpdateAlert(this IStorageService storageService, Alert alert)
        {
            storageService.GetDatabase(DB.MarketDB).GetCollection<Alert>().Update(alert);
        }

        public static List<QuickChartItem> GetWatchList(this IStorageService storageService)
        {
            return storageService.GetDatabase(DB.MarketDB).GetCollection<QuickChartItem>().FindAll();
        }

        public static QuickChartItem GetWatchListItem(this IStorageService storageService, string tickerId)
        {
            // The ticker id is used as the collection's id key, so it must match the id the item
            // was stored under.
            return storageService.GetDatabase(DB.MarketDB).GetCollection<QuickChartItem>().FindById(tickerId);
        }

        public static void AddToWatchList(this IStorageService storageService, QuickChartItem quickChartItem)
        {
            // Quick-chart items are only inserted; these extensions offer no update for them,
            // unlike alerts and multi-chart items.
            storageService.GetDatabase(DB.MarketDB).GetCollection<QuickChartItem>().Insert(quickChartItem);
        }

        public static void RemoveFromWatchList(this IStorageService storageService, string tickerId)
        {
            // Deletes by the same id key that GetWatchListItem looks up.
            storageService.GetDatabase(DB.MarketDB).GetCollection<QuickChartItem>().Delete(tickerId);
        }

        public static List<MultiChartItem> GetMultiChartItems(this IStorageService storageService)
        {
            return storageService.GetDatabase(DB.MarketDB).GetCollection<MultiChartItem>().FindAll();
        }
        public static MultiChartItem GetMultiChartItem(this IStorageService storageService, string id)
        {
            return storageService.GetDatabase(DB.MarketDB).GetCollection<MultiChartItem>().FindById(id);
        }

        public static void AddToMultiCharts(this IStorageService storageService, MultiChartItem item)
        {
            storageService.GetDatabase(DB.MarketDB).GetCollection<MultiChartItem>().Insert(item);
        }
        /// <summary>
        /// Unlike quick-chart items, multi-chart items can be changed in place after they are
        /// inserted.
        /// </summary>
        public static void UpdateMultiChartItem(this IStorageService storageService, MultiChartItem item)
        {
            storageService.GetDatabase(DB.MarketDB).GetCollection<MultiChartItem>().Update(item);
        }

        public static void RemoveFromMultiCharts(this IStorageService storageService, string id)
        {
            storageService.GetDatabase(DB.MarketDB).GetCollection<MultiChartItem>().Delete(id);
        }
    }
}
