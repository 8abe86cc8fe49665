/*
 * Edits the device's front-key feature mask and keypad auto-lock time. OnViewLoaded reads both
 * values on a worker thread, then starts a background loop that runs once a second until
 * OnViewUnloaded sets the state to Unloaded. While the state is ViewLoaded the loop retries the
 * read. Once data is loaded it compares the bound checkboxes and lock time with the last values
 * confirmed by the device. It writes only what differs. All device calls share one monitor, and a
 * failed write puts the last confirmed value back into the UI.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using WelvoNia.TORRARIO.ServiceControllerClient;
using PFlog4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using static TORRARIO_PCServiceTool.Extensions.TaskExtensions;

namespace TORRARIO_PCServiceTool.Views
{
  [POCOViewModel]
  public class FrontkeySettingsViewModel : ViewModelBase
  {
    /// <summary>
    /// Bound settings; several map to inverted "No…" or "Disable" bits in the feature mask.
    /// </summary>
    public virtual bool StartPowerup { get; set; }
    public virtual bool EnableHomeButton { get; set; }
    public virtual bool EnableBrightnessButtons { get; set; }
    public virtual bool EnablePowerButton { get; set; }
    public virtual bool EnableKeypadLock { get; set; }
    public virtual bool EnableKeypadLockOnStartup { get; set; }
    public virtual int KeypadLockTime { get; set; }
    public virtual bool ShowWarning { get; protected set; }

    /// <summary>
    /// Serialises reads and writes to the device across the loop and the first load.
    /// </summary>
    private object syncObject = new object();

    protected ServiceControllerServiceClient TorrarioClient => this.GetParentViewModel<MainViewModel>().TORRARIOServiceClient;
    protected IDispatcherService dispatcherService => this.GetService<IDispatcherService>();


    /// <summary>
    /// Last values read from or successfully written to the device; the writes compare the UI
    /// against these.
    /// </summary>
    protected int lastFeatures;
    protected int lastKeypadLocktime;


    internal enum StateEnum
    {
      Unloaded,
      ViewLoaded,
      DataLoaded
    }
    private volatile StateEnum state;

    protected FrontkeySettingsViewModel()
    {

    }

    [AsyncCommand]
    public async Task OnViewLoaded()
    {
      this.state = StateEnum.ViewLoaded;
      // The first read runs off the UI thread, then the loop is started without being awaited.
      await Task.Run(() => ReadData());
      Task.Run(async () => await PerformStateMachineAsync()).FireAndForget();
    }

    private async Task PerformStateMachineAsync()
    {
      Log.DebugEnterFunction(this, nameof(PerformStateMachineAsync));

      // Yield so the loop body does not run synchronously on the caller before the first await.
      await Task.Yield();
      while (state != StateEnum.Unloaded)
      {
        if (state == StateEnum.ViewLoaded)
        {
          try
          {
            ReadData();
          }
          catch (Exception ex)
          {
            Log.Error(this, "Exception read data", ex);
          }
        }
        else if (state == StateEnum.DataLoaded)
        {
          try
          {
            WriteFeatures();
            WriteLocktime();
          }
          catch (Exception ex)
          {
            Log.Error(this, "Exception writing Features", ex);
          }
        }
        // Skips the delay once unloaded, so the loop ends right away.
        if (state != StateEnum.Unloaded)
          await Task.Delay(TimeSpan.FromSeconds(1.0));
      }
      Log.DebugExitFunction(this, nameof(PerformStateMachineAsync));
    }

    private void ReadData()
    {
      bool ok = false;
      // Waits up to 2 s for the lock; if it is not obtained, ok stays false and the warning shows.
      if (Monitor.TryEnter(syncObject, TimeSpan.FromSeconds(2.0)))
      {
        try
        {
          var isAlive = TorrarioClient.ServiceProxy.IsAlive();
          Log.Info(this, $@"TORRARIO is alive: {isAlive}");

          var versionString = TorrarioClient.ServiceProxy.GetServiceVersion();
          Log.Info(this, $@"Service Version: " + versionString);
          // The out argument writes straight into lastFeatures, even when the call returns false.
          ok = TorrarioClient.ServiceProxy.ReadFeatureMask(out lastFeatures);
          Log.Info(this, $@"ReadFeatureMask returned with {ok}: {lastFeatures}");

          var lockOk = TorrarioClient.ServiceProxy.ReadKeypadAutoLockTime(out var locktime);
          Log.Info(this, $@"ReadKeypadAutoLockTime returned with {lockOk}: {locktime}");

          lastKeypadLocktime = locktime;
          // Data counts as loaded only when both the mask and the lock time were read.
          ok &= lockOk;
        }
        catch (Exception ex)
        {
          Log.Error(this, @"Error Reading Settings", ex);
          ok = false;
        }

        if (!ok)
        {
          Log.Error(this, @"Couldn't read data from the TORRARIO.", null);
        }

        Monitor.Exit(syncObject);
      }
      // Set from the worker thread in every case, after the read or the lock timeout.
      ShowWarning = !ok;
      if(ok)
      {
        // Pushes the confirmed values into the bound properties on the UI thread.
        dispatcherService.BeginInvoke(SetUIFeatures);
        dispatcherService.BeginInvoke(SetUILockTime);
        // A view that was unloaded during the read stays unloaded, so the loop ends.
        if (state == StateEnum.ViewLoaded)
          state = StateEnum.DataLoaded;
      }
    }

    [Command]
    public void OnViewUnloaded()
    {
      state = StateEnum.Unloaded;
    }

    private void WriteFeatures()
    {
      if (Monitor.TryEnter(syncObject, TimeSpan.FromSeconds(2.0)))
      try
      {
        // Builds the new mask on a copy, so lastFeatures changes only after a successful write.
        var features = lastFeatures;
        // Example: lastFeatures 0 and Home unchecked sets NoHomeButton, so features differs and a
        // write follows.
        SetFeature(!StartPowerup, ref features, Features.NoPwrOn_Startup);
        SetFeature(!EnableHomeButton, ref features, Features.NoHomeButton);
        SetFeature(!EnableBrightnessButtons, ref features, Features.NoBrightnessUp);
        // One checkbox drives both brightness bits; SetUIFeatures reads back only the Up bit.
        SetFeature(!EnableBrightnessButtons, ref features, Features.NoBrightnessDown);
        SetFeature(!EnablePowerButton, ref features, Features.PwrBtn_Disable);
        SetFeature(EnableKeypadLock, ref features, Features.EnableKeypadLocking);
        SetFeature(EnableKeypadLockOnStartup, ref features, Features.LockKeypadOnStartup);

        if (features == lastFeatures)
        {
          // Returning inside the try still runs the finally, which exits the monitor.
          return;
        }

        var ret = TorrarioClient.ServiceProxy.WriteFeatureMask(features);
        Log.Info(this, $"WriteFeatureMask {features:X4} returned {ret}");
        if(!ret)
        {
          // On failure the checkboxes are reset from lastFeatures.
          dispatcherService.BeginInvoke(SetUIFeatures);
        }
        else
        {
          lastFeatures = features;
        }
      }
      finally
      {
        // Also released when the write throws, so later reads and writes are not locked out.
        Monitor.Exit(syncObject);
      }
    }
    private void WriteLocktime()
    {

      if (Monitor.TryEnter(syncObject, TimeSpan.FromSeconds(2.0)))
      try
      {
        // Nothing is sent while the bound lock time equals the last confirmed one.
        if (lastKeypadLocktime == KeypadLockTime)
        {
          return;
        }
        var locktime = KeypadLockTime;

        var ret = TorrarioClient.ServiceProxy.WriteKeypadAutoLockTime((ushort)locktime);
        Log.Info(this, $"WriteKeypadAutoLockTime {locktime} returned {ret}");

        if(!ret)
        {
          // On failure the bound lock time is put back to the last confirmed value.
          dispatcherService.BeginInvoke(SetUILockTime);
        }
        else
        {
          lastKeypadLocktime = locktime;
        }
      }
      finally
      {
        Monitor.Exit(syncObject);
      }
    }

    private void SetUIFeatures()
    {
      // Inverted bits are negated so a checked box means the function is enabled.
      StartPowerup = !IsFeatureSet(lastFeatures, Features.NoPwrOn_Startup);
      EnableHomeButton = !IsFeatureSet(lastFeatures, Features.NoHomeButton);
      EnableBrightnessButtons = !IsFeatureSet(lastFeatures, Features.NoBrightnessUp);
      EnablePowerButton = !IsFeatureSet(lastFeatures, Features.PwrBtn_Disable);
      EnableKeypadLock = IsFeatureSet(lastFeatures, Features.EnableKeypadLocking);
      EnableKeypadLockOnStartup = IsFeatureSet(lastFeatures, Features.LockKeypadOnStartup);
    }

    private void SetUILockTime()
    {
      KeypadLockTime = lastKeypadLocktime;
    }

    /// <summary>
    /// Sets the flag's bits when value is true and clears them otherwise, leaving other bits alone.
    /// </summary>
    private void SetFeature(bool value, ref int features, Features flag)
    {
      if (value)
      {
        features |= (int)flag;
      }
      else
      {
        features &= ~(int)flag;
      }
    }

    private bool IsFeatureSet(int features, Features flag)
    {
      // True if any bit of the flag is set.
      return (features & (int)flag) != 0;
    }
  }
}
