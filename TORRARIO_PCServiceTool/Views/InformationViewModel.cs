/*
 * Reads TCU and DPU production data and the firmware version on a worker thread when the view
 * loads. Each successful read replaces its model on the UI thread. A timer repeats the reads every
 * 2 s until all three succeed in one pass, then stops. Any failure or exception shows a warning
 * and leaves the timer running.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using TORRARIO_PCServiceTool.DataTypes;
using WelvoNia.TORRARIO.ServiceControllerClient;
using PFlog4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using static TORRARIO_PCServiceTool.Extensions.TaskExtensions;

namespace TORRARIO_PCServiceTool.Views
{
  [POCOViewModel]
  public class InformationViewModel
  {
    protected ServiceControllerServiceClient TorrarioClient => this.GetParentViewModel<MainViewModel>().TORRARIOServiceClient;
    private readonly DispatcherTimer dispatcherTimer;
    private IDispatcherService dispatcherService => this.GetService<IDispatcherService>();

    public virtual DataTypes.ProductionDataModel TcuProductionData { get; protected set; }
    public virtual DataTypes.ProductionDataModel DpuProductionData { get; protected set; }
    public virtual DataTypes.FirmwareVersionModel FirmwareVersion { get; protected set; }
    public virtual bool ShowWarning { get; protected set; }

    /// <summary>
    /// Guards one read pass at a time between the first load and timer ticks.
    /// </summary>
    private object syncObject = new object();

    protected InformationViewModel()
    {
      dispatcherTimer = new DispatcherTimer
      {
        Interval = TimeSpan.FromSeconds(2)
      };
      dispatcherTimer.Tick += (object sender, EventArgs args) =>
      {
        // Each tick starts a pass without awaiting it; a pass already holding the lock makes the
        // new one return at once.
        ReadDataAsync().FireAndForget();
      };
    }

    [AsyncCommand]
    public async Task OnViewLoaded()
    {
      Log.Debug(this, nameof(OnViewLoaded));

      // The first pass completes before the timer starts.
      await ReadDataAsync();

      dispatcherTimer.Start();
    }

    [Command]
    public void OnViewUnloaded()
    {
      dispatcherTimer.Stop();
    }

    private async Task ReadDataAsync()
    {
      await Task.Run(() =>
      {
        // TryEnter without a timeout returns at once, so a busy pass causes this one to be
        // skipped.
        if (Monitor.TryEnter(syncObject))
        {
          try
          {
            // The three reads are independent; each success updates its own model even when the
            // others fail.
            var ret = this.TorrarioClient.ServiceProxy.ReadProductionData(EEPROM.CPU, out var tcuProductionData);
            Log.Info(this, $"Read TCU Data returned {ret}");
            if (ret)
            {
              dispatcherService.BeginInvoke(() =>
              {
                TcuProductionData = new ProductionDataModel(tcuProductionData);
              });              
            }

            var retDpu = this.TorrarioClient.ServiceProxy.ReadProductionData(EEPROM.DPU, out var dpuProductionData);
            Log.Info(this, $"Read DPU Data returned {retDpu}");
            if (retDpu)
            {
              dispatcherService.BeginInvoke(() =>
              {
                DpuProductionData = new ProductionDataModel(dpuProductionData);
              });             
            }

            var retFirmware = this.TorrarioClient.ServiceProxy.ReadFirmwareVersion(out var firmwareVersion);
            Log.Info(this, $"Read Firmware returned {retFirmware}");
            if (retFirmware)
            {
              dispatcherService.BeginInvoke(() =>
              {
                FirmwareVersion = new FirmwareVersionModel(firmwareVersion);
              });             
            }

            // All three results were already evaluated, so this only combines them; stopping the
            // timer ends polling once everything has been read.
            var retFinal = ret & retDpu & retFirmware;
            ShowWarning = !retFinal;
            if(retFinal)
            {
              dispatcherTimer.Stop();
            }
          }
          catch (Exception ex)
          {
            Log.Error(this, @"Exception Reading Information Data", ex);
            // The timer is not stopped here, so the pass is retried on the next tick.
            ShowWarning = true;
          }
          // Exit runs on the same thread as TryEnter because the lambda contains no await.
          Monitor.Exit(syncObject);
        }
      });      
    }
  }
}
