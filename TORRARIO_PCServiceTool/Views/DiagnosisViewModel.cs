/*
 * Polls diagnostic data for the Diagnosis page. It reads once on load, then every five seconds
 * from a DispatcherTimer until the view unloads. Each read runs the service proxy call on a pool
 * thread, then replaces DiagnosticData and ShowWarning on the UI thread. A null result, from the
 * call throwing, turns on the warning. The semaphore lets only one read run at a time.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using TORRARIO_PCServiceTool.DataTypes;
using TORRARIO_PCServiceTool.Extensions;
using PFlog4net;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using DiagnosticData = WelvoNia.TORRARIO.ServiceControllerClient.DiagnosticData;
using ServiceControllerServiceClient = WelvoNia.TORRARIO.ServiceControllerClient.ServiceControllerServiceClient;

namespace TORRARIO_PCServiceTool.Views
{
    [POCOViewModel]
    public class DiagnosisViewModel
    {
        private readonly DispatcherTimer dispatcherTimer;
        /// <summary>
        /// The client comes from the parent MainViewModel, so the parent must be set before any
        /// read.
        /// </summary>
        protected ServiceControllerServiceClient TorrarioClient => this.GetParentViewModel<MainViewModel>().TORRARIOServiceClient;
        private IDispatcherService DispatcherService => this.GetService<IDispatcherService>();
        public virtual DiagnosticDataModel DiagnosticData { get; protected set; }
        public virtual bool ShowWarning { get; protected set; }

        private readonly SemaphoreSlim syncObject = new SemaphoreSlim(1, 1);

        protected DiagnosisViewModel()
        {
            dispatcherTimer = new DispatcherTimer() { Interval = TimeSpan.FromSeconds(5) };
            // The tick starts a read without awaiting it; overlapping ticks are dropped inside the
            // read.
            dispatcherTimer.Tick += (sender, args) => ReadDiagnosticDataAsync().FireAndForget();
        }

        [AsyncCommand]
        public async Task OnViewLoaded()
        {
            PFlog4net.Log.Debug(this, "OnViewLoaded");

            // Reading before starting the timer shows data at once rather than after the first
            // five seconds.
            await ReadDiagnosticDataAsync();

            dispatcherTimer.Start();
        }

        [Command]
        public void OnViewUnloaded()
        {
            dispatcherTimer.Stop();
        }

        private async Task ReadDiagnosticDataAsync()
        {
            // A tick that arrives while a read is still running is skipped, not queued, also on the
            // UI thread that awaits that read.
            if (syncObject.Wait(0))
            {
                var result = await Task.Run(() =>
                {
                    try
                    {
                        // The success flag is only logged; the out value is returned either way.
                        var success = TorrarioClient.ServiceProxy.ReadDiagnosticData(out var diagnosticResult);
                        PFlog4net.Log.Info(this, $"ReadDiagnosticDataAsync returned {success}");
                        return diagnosticResult;
                    }
                    catch (Exception e)
                    {
                        PFlog4net.Log.Error(this, "Exception in ReadDiagnosticData", e);
                        return null;
                    }
                });

                DispatcherService.Invoke(() =>
                {
                    // A new model is built even for a null result, so the bound view always gets a
                    // fresh object.
                    DiagnosticData = new DiagnosticDataModel(result);
                    ShowWarning = (result == null);
                });

                // An exception before this line would leave the semaphore taken.
                syncObject.Release();
            }
        }
    }
}
