/*
 * Maps a LINQ to SQL table whose rows hold two string columns and an integer key that the database
 * assigns. Every property setter uses the same guarded pattern: if the new value differs, it
 * raises PropertyChanging, stores the value, then raises PropertyChanged. Through these two events
 * a DataContext can record which entities changed before SubmitChanges writes them back, and bound
 * UI can refresh.
 */
using System.ComponentModel;
using System.Data.Linq.Mapping;

namespace DataLibrary
{
    [Table]
    public class EmailLog : INotifyPropertyChanged, INotifyPropertyChanging
    {
        /// <summary>
        /// LINQ to SQL needs a public parameterless constructor to build entities from query rows.
        /// </summary>
        public EmailLog(){}

        private string _SummaryRecepient;

        [Column]
        public string SummaryRecepient
        {
            get
            {
                return _SummaryRecepient;
            }
            set
            {
                // Strings compare by value here, so assigning an equal string or null over null
                // raises no events and leaves the row unchanged.
                if (_SummaryRecepient != value)
                {
                    NotifyPropertyChanging("SummaryRecepient");
                    _SummaryRecepient = value;
                    NotifyPropertyChanged("SummaryRecepient");
                }
            }
        }

        private string _ReceiptRecepient;

        [Column]
        public string ReceiptRecepient
        {
            get
            {
                return _ReceiptRecepient;
            }
            set
            {
                if (_ReceiptRecepient != value)
                {
                    NotifyPropertyChanging("ReceiptRecepient");
                    _ReceiptRecepient = value;
                    NotifyPropertyChanged("ReceiptRecepient");
                }
            }
        }

        private int _Id;
        /// <summary>
        /// Id stays 0 on a new object until the insert is submitted; AutoSync.OnInsert then copies
        /// the identity value generated by the database back into it.
        /// </summary>
        [Column(IsPrimaryKey = true, IsDbGenerated = true, DbType = "INT NOT NULL Identity", CanBeNull = false, AutoSync = AutoSync.OnInsert)]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    NotifyPropertyChanging("Id");
                    _Id = value;
                    NotifyPropertyChanged("Id");
                }
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null, and invoking it would throw.
            if ((null != PropertyChanged))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public event PropertyChangingEventHandler PropertyChanging;
        /// <summary>
        /// This is raised before the field is overwritten, so handlers still read the old value.
        /// </summary>
        private void NotifyPropertyChanging(string propertyName)
        {
            if ((null != PropertyChanging))
            {
                PropertyChanging(this, new PropertyChangingEventArgs(propertyName));
            }
        }
    }
}
