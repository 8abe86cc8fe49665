/*
 * Polls the fibre-optic status word every 2 s while the view is loaded and exposes each flag as a
 * separate bool. FibreOpticsViewModel reads the word on a worker thread. It then passes the word
 * to the FibreOpticsStatusViewModel it owns, on the UI thread. A failed or throwing read is
 * reported as -1, which shows a warning and keeps the previous flags.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using WelvoNia.TORRARIO.ServiceControllerClient;
using PFlog4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using static TORRARIO_PCServiceTool.Extensions.TaskExtensions;
using DevExpress.Mvvm.POCO;

namespace TORRARIO_PCServiceTool.Views
{
  [POCOViewModel]
  public class FibreOpticsStatusViewModel
  {
    /// <summary>
    /// DependsOnProperties makes each flag property re-raise its change whenever FibreOpticStatus
    /// is set.
    /// </summary>
    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool Installed => this.FibreOpticStatus.HasFlag(FiberOpticStatus.Installed);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool TX_Fault => this.FibreOpticStatus.HasFlag(FiberOpticStatus.TX_Fault);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool LOS => this.FibreOpticStatus.HasFlag(FiberOpticStatus.LOS);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool LINK100 => this.FibreOpticStatus.HasFlag(FiberOpticStatus.LINK100);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool LINK1000 => this.FibreOpticStatus.HasFlag(FiberOpticStatus.LINK1000);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool Duplex => this.FibreOpticStatus.HasFlag(FiberOpticStatus.Duplex);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool TX => this.FibreOpticStatus.HasFlag(FiberOpticStatus.TX);

    [DependsOnProperties(nameof(FibreOpticStatus))]
    public virtual bool RX => this.FibreOpticStatus.HasFlag(FiberOpticStatus.RX);

    public virtual FiberOpticStatus FibreOpticStatus { get; set; }

    protected FibreOpticsStatusViewModel()
    {
    }

    public static FibreOpticsStatusViewModel Create()
    {
      // ViewModelSource.Create builds the DevExpress POCO subclass that adds change notification
      // to the virtual properties.
      return ViewModelSource.Create(() => new FibreOpticsStatusViewModel());
    }
  }

  [POCOViewModel]
  public class FibreOpticsViewModel
  {
    protected ServiceControllerServiceClient TorrarioClient => this.GetParentViewModel<MainViewModel>().TORRARIOServiceClient;
    private DispatcherTimer dispatcherTimer;
    private IDispatcherService DispatcherService => this.GetService<IDispatcherService>();


    public virtual bool ShowWarning { get; protected set; }
    /// <summary>
    /// Created once; updates only replace its FibreOpticStatus, so the binding to this object stays
    /// the same.
    /// </summary>
    public virtual FibreOpticsStatusViewModel FibreOpticsStatus { get; } = FibreOpticsStatusViewModel.Create();

    /// <summary>
    /// Count 1, taken without waiting, so overlapping reads are dropped rather than queued.
    /// </summary>
    private readonly SemaphoreSlim syncObject = new SemaphoreSlim(1, 1);
    protected FibreOpticsViewModel()
    {
      dispatcherTimer = new DispatcherTimer
      {
        Interval = TimeSpan.FromSeconds(2)
      };
      dispatcherTimer.Tick += (object sender, EventArgs args) =>
      {
        ReadFibreOpticsDataAsync().FireAndForget();
      };
    }

    [AsyncCommand]
    public async Task OnViewLoaded()
    {
      Log.Debug(this, nameof(OnViewLoaded));

      // The first read completes before the timer starts, so ticks do not overlap it.
      await ReadFibreOpticsDataAsync();

      dispatcherTimer.Start();
    }

    [Command]
    public void OnViewUnloaded()
    {
      dispatcherTimer.Stop();
    }



    private async Task ReadFibreOpticsDataAsync()
    {
      // Skips this tick if the previous read has not finished, also on the UI thread that awaits it.
      if (syncObject.Wait(0))
      {
        // -1 stands for both a false return and an exception, which keeps all status values that
        // are not negative for real words.
        var data = await Task.Run(() =>
        {
          try
          {

            int status;
            bool ret = this.TorrarioClient.ServiceProxy.ReadFiberOpticStatus(out status);
            Log.Info(this, $"ReadFiberOpticStatus returned {ret}");
            if (!ret)
            {
              return -1;
            }
            return status;
          }
          catch (Exception e)
          {
            Log.Error(this, "Exception in ReadFiberOpticStatus", e);
            return -1;
          }
        });

        // Invoke waits for the UI update before the semaphore is released.
        DispatcherService.Invoke(() =>
        {
          // Example: ReadFiberOpticStatus returns false, data is -1, the warning shows and the
          // flags keep their last values.
          ShowWarning = data == -1;
          if (data >= 0)
          {
            // The returned status is the raw flag word of FiberOpticStatus.
            FibreOpticsStatus.FibreOpticStatus = (FiberOpticStatus)data;
          }
        });

        // Reached only if the dispatcher invoke succeeds.
        syncObject.Release();

      }
    }

  }
}
