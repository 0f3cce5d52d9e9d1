/*
 * Holds two unrelated types. EntryGroup is an immutable descriptor for a shortcut entry, holding
 * an id, label, category, an enabled flag and default gestures parsed from strings.
 * InitializeDatabaseHandler is a MediatR handler that registers the key selector for each stored
 * entity type on the "main" local database and then connects the relational store.
 */
using CefSharp;
using CefSharp.Wpf;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;
using Ixvanix.App.Models;
using Ixvanix.Common;
using Ixvanix.Common.Storage;
using Ixvanix.Models.Models;
using Ixvanix.Models.Models.AssetInfo;
using Ixvanix.Models.Models.Exchanges;
using Ixvanix.Models.Models.Misc;
using MediatR;
using Microsoft.Extensions.Logging;
using EvtaRia.Misc;

public sealed class EntryGroup
{
  private readonly string _id;
  private readonly string _label;
  private readonly string _category;
  private readonly bool _enabled;
  private readonly IReadOnlyList<ShortcutGesture> _defaultGestures;

  public EntryGroup(
    string id,
    string label,
    string category,
    bool enabled,
    params string[] entries)
  {
    _id = id;
    _label = label;
    _category = category;
    _enabled = enabled;
    // Each string goes through ShortcutGesture.Parse, and null results are dropped, so strings
    // that fail to parse silently disappear: with entries "a" and "b" where only "a" parses, the
    // list holds one gesture. Passing no entries gives an empty list.
    _defaultGestures = [.. entries.Select(ShortcutGesture.Parse).Where(x => x != null)];
  }

  public string Id => _id;

  public string GetLabel() => _label;

  public string GetCategory() => _category;

  public bool IsEnabled() => _enabled;

  public IReadOnlyList<ShortcutGesture> GetDefaultGestures() => _defaultGestures;
}

internal sealed class InitializeDatabaseHandler : BaseRequestHandler,
  IRequestHandler<InitializeDatabaseRequest>
{
  private readonly IStorageService _localStorageService;
  private readonly IRelationalDbStorageService _relationalDbStorageService;

  public InitializeDatabaseHandler(
    IStorageService localStorageService,
    IRelationalDbStorageService relationalDbStorageService,
    ILogger<InitializeDatabaseHandler> logger) : base(logger)
  {
    _localStorageService = localStorageService;
    _relationalDbStorageService = relationalDbStorageService;
  }

  /// <summary>
  /// Keys are configured before Connect is called, so the local database knows each entity's id
  /// before the handler finishes.
  /// </summary>
  public async Task<Unit> Handle(InitializeDatabaseRequest request, CancellationToken cancellationToken)
  {
    var db = _localStorageService.GetDatabase("main");
    db.ConfigureEntityId<SettingsBase, string>(x => x.Id);
    db.ConfigureEntityId<ExchangeBase, string>(x => x.Id);
    db.ConfigureEntityId<MultiChartItem, string>(x => x.Id);
    db.ConfigureEntityId<Market, string>(x => x.Id);
    db.ConfigureEntityId<CoinInfo, string>(x => x.Id);
    // These types are keyed by a field other than Id: MarketProps by MarketId (one record per
    // market), window locations by Name, and quick charts by TickerId.
    db.ConfigureEntityId<MarketProps, string>(x => x.MarketId);
    db.ConfigureEntityId<ChildWindowLocationInfo, string>(x => x.Name);
    db.ConfigureEntityId<QuickChartItem, string>(x => x.TickerId);
    db.ConfigureEntityId<Workspace, string>(x => x.Id);
    _relationalDbStorageService.Connect();
    // All of the work above is synchronous; the handler only wraps Unit in an already-completed
    // task.
    return await Task.FromResult(Unit.Value);
  }
}
