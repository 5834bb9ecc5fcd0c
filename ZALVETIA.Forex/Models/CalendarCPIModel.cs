/*
 * Holds one economic calendar entry for data binding, with plain properties for its time, country,
 * name, importance and values, plus child entries. Only a change to PublishValue raises
 * PropertyChanged. It raises it for the two visibility properties derived from it as well, so a
 * bound view swaps a waiting indicator for the published text once a value arrives. Changes to the
 * other properties are not announced, so a view shows them as they were when it last read them.
 */
namespace ZALVETIA.Forex.Models
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows;

    public class CalendarCPIModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing value for PublishValue; null or empty means the value is not yet published.
        /// </summary>
        private String _pvalue;

        public int ID { get; set; }

        public bool IsChecked { get; set; }

        public DateTime Time { get; set; }

        public string Country { get; set; }

        public string CPIName { get; set; }

        public string Importance { get; set; }

        public String BeforeValue { get; set; }

        public string CalculatedValue { get; set; }

        public string PublishValue
        {
            get
            {
                return this._pvalue;
            }
            set
            {
                this._pvalue = value;
                this.OnPropertyChanged("PublishValue");
                // Both visibility properties are computed from the value, so the view must be told
                // to read them again.
                this.OnPropertyChanged("TextBlockVisibilityProperty");
                this.OnPropertyChanged("WaitingProgressVisibilityProperty");
            }
        }

        public string WaveValue { get; set; }

        public string Description { get; set; }

        public ObservableCollection<CalendarChildCPIModel> ChildCPIs { get; set; }

        public Visibility ChildCPIVisibilityProperty
        {
            get
            {
                // Both a null list and an empty one give Hidden, which still keeps the space in
                // layout. This property is never announced, so a change to the list shows only
                // when the binding reads it again.
                if (this.ChildCPIs != null && this.ChildCPIs.Count > 0)
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility WaitingProgressVisibilityProperty
        {
            get
            {
                // For null or an empty string the progress shows and the text is hidden; for a
                // value such as "2.1" it is the other way round, so exactly one of the two is
                // visible.
                if (string.IsNullOrEmpty(this.PublishValue))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Hidden;
                }
            }
        }

        public Visibility TextBlockVisibilityProperty
        {
            get
            {
                // Always the opposite of WaitingProgressVisibilityProperty for the same value.
                if (string.IsNullOrEmpty(this.PublishValue))
                {
                    return Visibility.Hidden;
                }
                else
                {
                    return Visibility.Visible;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string name)
        {
            // With no subscribers the event is null and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
