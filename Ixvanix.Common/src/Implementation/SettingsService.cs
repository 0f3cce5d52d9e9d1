/*
 * Keeps one in-memory instance per settings type, loaded from or created in the "settings"
 * collection of the application database. Each instance is persisted again whenever it raises
 * PropertyChanged. GetSettings fills a shared cache under a lock. ResetSettings drops the stored
 * collection and opens a fresh handle to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ixvanix.Common.Storage;
using Autofac;
using Microsoft.Extensions.Logging;
using Ixvanix.Models.Models;
using Ixvanix.Common.L10n.Generated;

namespace Ixvanix.Common.Implementation;

public class SettingsService : ISettingService
{
    public const string SettingsCollectionName = "settings";
    
    /// <summary>
    /// Not readonly, because ResetSettings replaces it with a new collection handle.
    /// </summary>
    private IDatabaseCollection<SettingsBase> _settingsCollection;
    private readonly IStorageService _storageService;

    private readonly ILogger<SettingsService> _logger;
    /// <summary>
    /// Cache of handed-out instances, read and extended only inside the lock in GetSettings.
    /// </summary>
    private readonly List<SettingsBase> _settings;
    private readonly object _settingsLock = new object();
    public SettingsService(IStorageService storageService, ILogger<SettingsService> logger)
    {
        _storageService = storageService;
        _logger = logger;

        _settingsCollection = _storageService.GetDatabase(Constants.ApplicationDatabase)
            .GetCollection<SettingsBase>(SettingsCollectionName);
        _settings = new List<SettingsBase>();
    }
    /// <summary>
    /// Writes the whole object back on any property change. Update failures are logged with the
    /// settings type name and swallowed, so the code that set the property never sees them.
    /// </summary>
    private void OnChildPropertyChanged(object child, System.ComponentModel.PropertyChangedEventArgs e)
    {
        try
        {
            _settingsCollection.Update((SettingsBase)child);
        }
        catch (Exception e1)
        {
            _logger.LogError(e1, Strings.SettingsCollectionUpdateError, child.GetType().FullName);
        }
    }
    /// <summary>
    /// Returns the one instance of T, read from storage (or created and stored) on first use;
    /// its changes are written back by OnChildPropertyChanged.
    /// </summary>
    public T GetSettings<T>() where T : SettingsBase
    {
        lock (_settingsLock)
        {
            // OfType<T> also matches subclasses of T, so a request for a base type can return a
            // cached derived instance.
            var settings = _settings.OfType<T>().FirstOrDefault();
            if (settings != null)
            {
                return settings;
            }

            // Stored documents are looked up by the type's full name.
            settings = _settingsCollection.FindById(typeof(T).FullName) as T;
            if (settings == null)
            {
                settings = Activator.CreateInstance<T>();
                _settingsCollection.Insert(settings);
            }

            // Each instance is subscribed once, because later calls return from the cache before
            // reaching this line.
            settings.PropertyChanged += OnChildPropertyChanged;
            _settings.Add(settings);
            return settings;
        }
    }
    /// <summary>
    /// Instances already in _settings stay cached with their handlers, so GetSettings keeps
    /// returning them after the reset. Failures are logged and rethrown.
    /// </summary>
    public void ResetSettings()
    {    
        try
        {
            _storageService.GetDatabase(Constants.ApplicationDatabase).DropCollection(SettingsCollectionName);
            _settingsCollection = _storageService.GetDatabase(Constants.ApplicationDatabase)
            .GetCollection<SettingsBase>(SettingsCollectionName);
        }
        catch (Exception e)
        {
            _logger.LogError(e, Strings.SettingsServiceResetError, e.GetType().FullName);
            throw;
        }
    }
}
