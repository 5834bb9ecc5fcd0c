/*
 * Holds one CPI row of a calendar for WPF data binding. Setting PublishValue raises change notices
 * for itself and for both computed Visibility properties, so a bound view swaps a waiting
 * indicator for the value text once a value arrives.
 */
using System.ComponentModel;
using System.Windows;

namespace ZALVETIA.Forex.Models
{
    public class CalendarChildCPIModel : INotifyPropertyChanged
    {
        public int ID { get; set; }
        public string CPIName { get; set; }
        public string Importance { get; set; }

        public string BeforeValue { get; set; }
        public string CalculatedValue { get; set; }

        private string _pvalue;
        /// <summary>
        /// The two visibility properties have no setters, so they are raised here by name; without
        /// this, bindings would keep showing stale visibility.
        /// </summary>
        public string PublishValue
        {
            get
            {
                return _pvalue;
            }
            set
            {
                _pvalue = value;
                OnPropertyChanged("PublishValue");
                OnPropertyChanged("TextBlockVisibilityProperty");
                OnPropertyChanged("WaitingProgressVisibilityProperty");
            }
        }

        /// <summary>
        /// A null or empty value shows the indicator. Hidden, unlike Collapsed, keeps its layout
        /// space.
        /// </summary>
        public Visibility WaitingProgressVisibilityProperty
        {
            get
            {
                if (string.IsNullOrEmpty(PublishValue))
                    return Visibility.Visible;
                else
                    return Visibility.Hidden;
            }
        }

        public Visibility TextBlockVisibilityProperty
        {
            get
            {
                if (string.IsNullOrEmpty(PublishValue))
                    return Visibility.Hidden;
                else
                    return Visibility.Visible;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

    }
}
