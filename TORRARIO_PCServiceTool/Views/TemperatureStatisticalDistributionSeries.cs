/*
 * Holds one named series of temperature distribution items for binding. Items live in a
 * string-keyed dictionary, and Values copies them into a new list on each read. Editing Data
 * raises no notification, so callers must call RaisePropertyChanged afterwards for bound views to
 * re-read Values.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TORRARIO_PCServiceTool.Views
{
        public class TemperatureStatisticalDistributionSeries : INotifyPropertyChanged
        {

            public string DataType { get; set; }

            public IEnumerable<TemperatureStatisticalDistributionItem> Values
            {
            get { return Data.Values.ToList(); }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public void RaisePropertyChanged()
            {
                OnPropertyChanged(nameof(Values));
            }

            protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Keys are unique: Add with an existing key throws, while the indexer replaces that
            /// item.
            /// </summary>
            public Dictionary<string, TemperatureStatisticalDistributionItem> Data { get; } = new Dictionary<string, TemperatureStatisticalDistributionItem>();
        }
}
