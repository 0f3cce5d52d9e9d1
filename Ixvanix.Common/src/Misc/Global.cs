/*
 * Keeps process-wide flags and two startup hooks as static state, so code can wait for components
 * that start elsewhere. WaitForCef and WaitForServer check every 50 ms until the task or callback
 * is assigned. Whatever starts the browser engine or the HTTP server must set CefInitialization or
 * EnsureHttpServerAlive, or those waiters never finish.
 */
using System;
using System.Threading.Tasks;

namespace Ixvanix.Common.Misc;

public static class Global
{
  private static bool isMainMode;
  private static global::Ixvanix.Common.Models.LaunchVerb launchVerb;
  private static bool isTestMode;
  private static bool simulateFirstLaunch;
  private static Func<Task> ensureHttpServerAlive;
  private static Task<bool> cefInitialization;
  private static bool cefInitialized;
  private static bool cefNotFound;
  private static bool isFirstLaunch;

  public static bool IsMainMode
  {
    get => isMainMode;
    set => isMainMode = value;
  }

  public static global::Ixvanix.Common.Models.LaunchVerb LaunchVerb
  {
    get => launchVerb;
    set => launchVerb = value;
  }

  public static bool IsTestMode
  {
    get => isTestMode;
    set => isTestMode = value;
  }

  public static bool SimulateFirstLaunch
  {
    get => simulateFirstLaunch;
    set => simulateFirstLaunch = value;
  }

  public static Func<Task> EnsureHttpServerAlive
  {
    get => ensureHttpServerAlive;
    set => ensureHttpServerAlive = value;
  }

  public static Task<bool> CefInitialization
  {
    get => cefInitialization;
    set => cefInitialization = value;
  }

  public static bool CefInitialized
  {
    get => cefInitialized;
    set => cefInitialized = value;
  }

  public static bool CefNotFound
  {
    get => cefNotFound;
    set => cefNotFound = value;
  }

  public static bool IsFirstLaunch
  {
    get => isFirstLaunch;
    set => isFirstLaunch = value;
  }

  /// <summary>
  /// Returns true at once if CefInitialized is already set. Otherwise it waits until the
  /// initialization task is assigned and then returns that task's result.
  /// </summary>
  public static async Task<bool> WaitForCef()
  {
    if (CefInitialized)
      return true;

    while (CefInitialization == null)
      await Task.Delay(50);

    return await CefInitialization;
  }

  public static async Task WaitForServer()
  {
    while (EnsureHttpServerAlive == null)
      await Task.Delay(50);

    // The delegate is called again for every caller, so it runs once per waiter rather than once
    // overall.
    await EnsureHttpServerAlive();
  }
}
