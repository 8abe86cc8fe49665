/*
 * Plain data item pairing a display title with a duration, as settable properties with no logic or
 * change notification.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using DevExpress.Mvvm.POCO;
using TORRARIO_PCServiceTool.DataTypes;
using TORRARIO_PCServiceTool.Extensions;
using PFlog4net;
using System;
using System.Windows;
using System.Windows.Threading;
using ServiceControllerServiceClient = WelvoNia.TORRARIO.ServiceControllerClient.ServiceControllerServiceClient;

namespace TORRARIO_PCServiceTool.Views
{
    public class TemperatureStatisticalDistributionItem
    {
        public string Title { get; set; }
        /// <summary>
        /// Defaults to TimeSpan.Zero until set.
        /// </summary>
        public TimeSpan Duration { get; set; }
    }
}
