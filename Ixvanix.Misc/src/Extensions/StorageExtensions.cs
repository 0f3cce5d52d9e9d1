/*
 * Wraps the storage service's generic database collections in typed helpers for multi-chart items
 * and workspaces. Each public method fetches its collection afresh through a private helper and
 * then runs one find, insert, update or delete on it, so no collection reference is kept between
 * calls.
 */
#pragma warning disable 1591
namespace Ixvanix.Misc.Extensions
{
    using System.Collections.Generic;
    using Ixvanix.Common.Storage;
    using Ixvanix.Misc.Models;
    using Ixvanix.Models.Models;

    public static class StorageExtensions
    {

        public static List<MultiChartItem> GetMultiChartItems(this IStorageService storageService)
        {
            var collection = storageService.GetMultiChartsCollection();
            // FindAll returns every stored item as a list, with no filtering or paging.
            return collection.FindAll();
        }

        public static void RemoveFromMultiCharts(this IStorageService storageService, string id)
        {
            var collection = storageService.GetMultiChartsCollection();
            collection.Delete(id);
        }

        /// <summary>
        /// Opens the MultiChartItem collection in the database named by
        /// Constants.StorageDatabases.MultiCharts.
        /// </summary>
        private static IDatabaseCollection<MultiChartItem> GetMultiChartsCollection(this IStorageService storageService)
        {
            return storageService
                .GetDatabase(Constants.StorageDatabases.MultiCharts)
                .GetCollection<MultiChartItem>();
        }


        public static List<Workspace> GetWorkspaces(this IStorageService storageService)
        {
            var collection = storageService.GetWorkspacesCollection();
            return collection.FindAll();
        }

        public static Workspace GetWorkspace(this IStorageService storageService, string id)
        {
            var collection = storageService.GetWorkspacesCollection();
            return collection.FindById(id);
        }

        public static void AddWorkspace(this IStorageService storageService, Workspace workspace)
        {
            var collection = storageService.GetWorkspacesCollection();
            collection.Insert(workspace);
        }

        public static void UpdateWorkspace(this IStorageService storageService, Workspace workspace)
        {
            var collection = storageService.GetWorkspacesCollection();
            collection.Update(workspace);
        }

        public static void RemoveWorkspace(this IStorageService storageService, string id)
        {
            var collection = storageService.GetWorkspacesCollection();
            collection.Delete(id);
        }

        /// <summary>
        /// Uses the same database as the multi-chart helper. The collection is chosen by the
        /// Workspace type, so workspaces and multi-chart items are stored side by side in one
        /// database.
        /// </summary>
        private static IDatabaseCollection<Workspace> GetWorkspacesCollection(this IStorageService storageService)
        {
            return storageService
                .GetDatabase(Constants.StorageDatabases.MultiCharts)
                .GetCollection<Workspace>();
        }
    }
}
