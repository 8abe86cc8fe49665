/*
 * Shows extended diagnostics: a running I2C warning model and per-range temperature distribution
 * series built from raw text lines sent by the service client. OnViewLoaded subscribes to the
 * client's I2C-warning and raw-data events, sends one "Get All" command, then starts a 1 s refresh
 * timer and a 20 s polling timer; OnViewUnloaded stops both and unsubscribes. Raw lines are parsed
 * off the UI thread, merged into the series dictionary on the UI thread, and flag the state field.
 * The 1 s timer uses that flag to raise change notifications for the series only after data has
 * stopped arriving.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using TORRARIO_PCServiceTool.DataTypes;
using TORRARIO_PCServiceTool.Extensions;
using WelvoNia.TORRARIO.ServiceControllerClient;
using PFlog4net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace TORRARIO_PCServiceTool.Views
{
  [POCOViewModel]
  public class ExtendedDiagnosisViewModel
  {
    /// <summary>
    /// Resolved through the parent MainViewModel on every access, so the parent must be set before
    /// OnViewLoaded runs.
    /// </summary>
    protected ServiceControllerServiceClient TorrarioClient => this.GetParentViewModel<MainViewModel>().TORRARIOServiceClient;

    private IDispatcherService DispatcherService => this.GetService<IDispatcherService>();

    public virtual DataTypes.I2CDetectionModel I2CWarningData { get; protected set; }

    /// <summary>
    /// Time elapsed since this process started; the 1 s timer raises its change notification so the
    /// bound value keeps counting.
    /// </summary>
    public virtual TimeSpan I2CDetectionSpan => DateTime.Now.Subtract(Process.GetCurrentProcess().StartTime);

    public virtual IEnumerable<TemperatureStatisticalDistributionSeries> TemperatureStatisticalDistribution
    {
      get
      {
        // Returns a new list of the series on each read, so bindings see the current set once the
        // property is re-raised.
        return this.TemperatureData.Values.ToList();
      }
    }

    /// <summary>
    /// Count 1 lets only one "Get All" run at a time.
    /// </summary>
    private readonly SemaphoreSlim syncObject = new SemaphoreSlim(1, 1);
    /// <summary>
    /// Debounce steps for the series notifications, driven by raw-data arrival and the 1 s tick.
    /// </summary>
    internal enum StateMachineEnum
    {
      Initialized,
      NewDataReceived,
      Waiting
    }

    private Dictionary<string, TemperatureStatisticalDistributionSeries> TemperatureData { get; } = new Dictionary<string, TemperatureStatisticalDistributionSeries>();

    private DispatcherTimer dispatcherTimerI2C;
    private DispatcherTimer dispatcherTimerTemperatureData;

    /// <summary>
    /// Volatile because raw-data events write it off the UI thread while the timer tick reads it on
    /// the UI thread.
    /// </summary>
    private volatile StateMachineEnum StateMachine;

    protected ExtendedDiagnosisViewModel()
    {
      dispatcherTimerI2C = new DispatcherTimer
      {
        Interval = TimeSpan.FromSeconds(1)
      };
      dispatcherTimerI2C.Tick += (object sender, EventArgs args) =>
      {
        this.RaisePropertyChanged(x => this.I2CDetectionSpan);
        // A tick after new data only moves to Waiting; a following tick with no new data in
        // between notifies every series. Example: data at 0.2 s and 1.3 s, ticks at 1, 2 and 3 s;
        // the tick at 1 s and the tick at 2 s each move to Waiting, and the tick at 3 s notifies.
        if (StateMachine == StateMachineEnum.NewDataReceived)
        {
          StateMachine = StateMachineEnum.Waiting;
        }
        else if (StateMachine == StateMachineEnum.Waiting)
        {
          foreach (var item in TemperatureData.Values)
          {
            item.RaisePropertyChanged();
          }
          StateMachine = StateMachineEnum.Initialized;
        }

      };

      dispatcherTimerTemperatureData = new DispatcherTimer
      {
        Interval = TimeSpan.FromSeconds(20)
      };
      dispatcherTimerTemperatureData.Tick += (object sender, EventArgs args) =>
      {
        ExecuteGetAllAsync().FireAndForget();
      };

    }

    [AsyncCommand]
    public async Task OnViewLoaded()
    {
      Log.Debug(this, nameof(OnViewLoaded));

      // Seeded from the client's current warning before subscribing, so the view has a value
      // before the first event.
      I2CWarningData = new I2CDetectionModel(this.TorrarioClient.I2CWarning);
      this.TorrarioClient.OnI2CWarningReceived += OnI2CWarningReceived;
      this.TorrarioClient.OnRawDataReceived += OnRawDataReceived;

      // The first poll is awaited before the timers start.
      await ExecuteGetAllAsync();

      dispatcherTimerI2C.Start();
      dispatcherTimerTemperatureData.Start();
    }

    [Command]
    public void OnViewUnloaded()
    {
      dispatcherTimerI2C.Stop();
      dispatcherTimerTemperatureData.Stop();
      this.TorrarioClient.OnI2CWarningReceived -= OnI2CWarningReceived;
      this.TorrarioClient.OnRawDataReceived -= OnRawDataReceived;
    }

    private void OnI2CWarningReceived(object sender, I2CWarningDetector.I2CWarning e)
    {
      this.DispatcherService.BeginInvoke(() =>
      {
        I2CWarningData = new I2CDetectionModel(e);
      });
    }

    private async Task ExecuteGetAllAsync()
    {
      // A poll that arrives while a request is still running is skipped rather than queued, also
      // on the UI thread that awaits it.
      if (syncObject.Wait(0))
      try
      {
        await Task.Run(() =>
        {
          // The command's reply is not read here; temperature lines are handled in
          // OnRawDataReceived.
          this.TorrarioClient.ServiceProxy.SendRAWCommand("Get All\n");
        });
      }
      catch (Exception e)
      {
        // Logged so the first load still starts the timers.
        Log.Error(this, "Exception in SendRAWCommand", e);
      }
      finally
      {
        syncObject.Release();
      }
    }

    private void OnRawDataReceived(object sender, string e)
    {
      Log.Debug(this, e, null, nameof(OnRawDataReceived));
      var item = TemperatureDiagnosisFactory.CreateTemperatureDiagnosisItem(e);
      // A null result from the factory is ignored.
      if (item != null)
      {
        Log.Debug(this, "Received TemperatureDiagnosisItem", null, nameof(OnRawDataReceived));
        // The series are changed on the UI thread, where the timer and the bindings read them.
        DispatcherService.BeginInvoke(() =>
        {
          // A new range key adds a series and re-raises the collection property; later lines for
          // that key only update its Data entries.
          if(!TemperatureData.ContainsKey(item.RangeVariable))
          {
            TemperatureData[item.RangeVariable] = new TemperatureStatisticalDistributionSeries
            {
              DataType = item.RangeVariable
            };
            this.RaisePropertyChanged(x => x.TemperatureStatisticalDistribution);
          }

          // A repeated Variable replaces its entry; Duration is taken as minutes, so 90 becomes 1
          // h 30 min.
          TemperatureData[item.RangeVariable].Data[item.Variable] = new TemperatureStatisticalDistributionItem
          {
            Duration = TimeSpan.FromMinutes(item.Duration),
            Title = item.Variable
          };
        });
        // Set after queuing the update, so each arriving line restarts the debounce.
        StateMachine = StateMachineEnum.NewDataReceived;
      }
    }
  }
}
